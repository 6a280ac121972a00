namespace AOLUtils
{
    // A loaded configuration that runs commands itself. Nothing in this program implements it: its
    // routines are always handed null for it.
    public interface IAOLConfig
    {
        string ExecuteCommands(string sPw, string[] arrCommand);
    }
}
