/*
 * Wraps a ManualResetEvent that starts unsignaled. After SetEvent, every waiter passes until
 * ResetEvent closes the event again.
 */
using System.Threading;
using BraviRa.Objects.Tokens.Interfaces;

namespace BraviRa.Objects.Tokens;

public class ManualResetToken : IManualResetToken
{
    /// <summary>
    /// Static, so every instance shares this one lock.
    /// </summary>
    private static readonly object SyncObject = new();
    
    public ManualResetToken()
    {
        ResetEventToken = new ManualResetEvent(false);
    }
    
    public ManualResetEvent ResetEventToken { get; set; }
    
    public void ResetEvent()
    {
        lock(SyncObject)
        {
            ResetEventToken.Reset();
        }
    }

    public void SetEvent()
    {
        lock(SyncObject)
        {
           ResetEventToken.Set();
        }
    }
}
