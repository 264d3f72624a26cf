/*
 * Wraps a shared ManualResetEvent, which lets every waiter through until it is reset.
 */
using System.Threading;

namespace BraviRa.Objects.Tokens.Interfaces;

public interface IManualResetToken
{
    ManualResetEvent ResetEventToken { get; }

    void ResetEvent();

    void SetEvent();
}
