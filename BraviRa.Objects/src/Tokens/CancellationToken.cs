/*
 * Combines a cancel flag with a ManualResetEvent, so threads can either poll
 * IsCancellationRequested or block on the event. Cancel sets both, Reset clears both, and both run
 * under a lock.
 */
using System.Threading;
using BraviRa.Objects.Tokens.Interfaces;

namespace BraviRa.Objects.Tokens;

public class CancellationToken : ICancellationToken
{
    /// <summary>
    /// Static, so Cancel and Reset on all tokens share one lock.
    /// </summary>
    private static readonly object SyncObject = new();
    private bool _cancel;

    public CancellationToken()
    {
        ResetEventToken = new ManualResetEvent(false);
    }

    public ManualResetEvent ResetEventToken { get; set; }

    public void Cancel()
    {
        lock (SyncObject)
        {
            _cancel = true;
            ResetEventToken.Set();
        }
    }

    public void Reset()
    {
        lock(SyncObject)
        {
            _cancel = false;
            ResetEventToken.Reset();
        }
    }
    
    public bool IsCancellationRequested()
    {
        // Reads the flag without taking the lock.
        return _cancel;
    }
}
