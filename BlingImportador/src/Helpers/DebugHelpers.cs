namespace BlingImportador.Helpers
{
    public static class DebugHelpers
    {
        public static bool IsDebug()
        {
#if DEBUG
            return true;
#endif
            return false;
        }
    }
}
