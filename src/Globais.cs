/*
 * Process-wide copy of the selected device's address and direction flag.
 */
namespace Semi_Welvidor_IP
{
    public static class Globais
    {
        public static string IPEquipamento { get; set; } = "";  // Inicializa com ""
        public static bool InverterGiro { get; set; }
    }
}
