namespace Salescope.Helpers;

public static class DateTimeHelpers
{
    /// <summary>
    /// Consecutive periods of at most one month, the first starting at inicio and the last ending
    /// at fim.
    /// </summary>
    public static IEnumerable<(DateTime, DateTime)> GetMesesEntreDatas(DateTime inicio, DateTime fim)
    {
        DateTime inicioPeriodo = inicio;
        while (inicioPeriodo < fim)
        {
            DateTime fimPeriodo = inicioPeriodo.AddMonths(1);
            if (fimPeriodo > fim)
                fimPeriodo = fim;
            yield return (inicioPeriodo, fimPeriodo);
            inicioPeriodo = fimPeriodo;
        }
    }
}
