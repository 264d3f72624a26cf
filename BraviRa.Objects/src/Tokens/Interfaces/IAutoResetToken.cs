/*
 * Wraps a shared AutoResetEvent, which lets a single waiter through per signal.
 */
using System.Threading;

namespace BraviRa.Objects.Tokens.Interfaces;

public interface IAutoResetToken
{
    AutoResetEvent ResetEventToken { get; }

    void SetEvent();
}
