/*
 * A plain console progress bar: Report takes the done fraction (0 to 1) and redraws the line.
 */
namespace BlingImportador.Controls
{
    public class ProgressBar : IProgress<double>, IDisposable
    {
        private const int TAMANHO = 30;

        public void Report(double value)
        {
            double progresso = Math.Clamp(value, 0, 1);
            int preenchido = (int)(progresso * TAMANHO);
            Console.Write($"\r[{new string('#', preenchido)}{new string('-', TAMANHO - preenchido)}] {progresso:P0}");
        }

        public void Dispose()
        {
            Console.WriteLine();
        }
    }
}
