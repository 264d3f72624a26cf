/*
 * Shared stop signal: senders poll IsCancellationRequested and wait on ResetEventToken to wake at
 * once.
 */
using System.Threading;

namespace BraviRa.Objects.Tokens.Interfaces;

public interface ICancellationToken
{
    ManualResetEvent ResetEventToken { get; }

    void Cancel();

    bool IsCancellationRequested();
}
