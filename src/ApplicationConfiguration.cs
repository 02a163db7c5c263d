namespace Semi_Welvidor_IP;

internal static class ApplicationConfiguration
{
    /// <summary>
    ///  Initializes the application configuration.
    /// </summary>
    public static void Initialize()
    {
        // To customize application configuration such as set high DPI settings or default font,
        // see https://aka.ms/applicationconfiguration.
        System.Windows.Forms.Application.EnableVisualStyles();
        // Use GDI text rendering, not GDI+, for controls that support both.
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
    }
}
