/*
 * Wraps an AutoResetEvent that starts unsignaled. SetEvent releases one waiting thread, after
 * which the event resets itself.
 */
using System.Threading;
using BraviRa.Objects.Tokens.Interfaces;

namespace BraviRa.Objects.Tokens;

public class AutoResetToken : IAutoResetToken
{
    /// <summary>
    /// Static, so SetEvent calls on every instance are serialized through one lock.
    /// </summary>
    private static readonly object SyncObject = new();
    
    public AutoResetToken()
    {
        ResetEventToken = new AutoResetEvent(false);
    }
    
    public AutoResetEvent ResetEventToken { get; set; }

    public void SetEvent()
    {
        lock(SyncObject)
        {
            ResetEventToken.Set();
        }
    }
}
