namespace Salescope.Helpers;

/// <summary>
/// Lets at most count calls start within any timeSpan; the API allows 3 requests a second.
/// </summary>
public class TaskLimiter(int count, TimeSpan timeSpan)
{
    private readonly Queue<DateTime> _inicios = new();
    private readonly SemaphoreSlim _lock = new(1, 1);

    /// <summary>
    /// Waits for a free slot, then runs the call and waits for it; its exception passes on.
    /// </summary>
    public async Task LimitWaitFinishAsync(Func<Task> acao)
    {
        await _lock.WaitAsync();
        try
        {
            if (_inicios.Count >= count)
            {
                TimeSpan espera = _inicios.Dequeue() + timeSpan - DateTime.UtcNow;
                if (espera > TimeSpan.Zero)
                    await Task.Delay(espera);
            }
            _inicios.Enqueue(DateTime.UtcNow);
        }
        finally
        {
            _lock.Release();
        }

        await acao();
    }
}
