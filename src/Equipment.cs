/*
 * One configured device: its name, network address and direction-swap flag.
 */
namespace Semi_Welvidor_IP
{
    public class Equipment
    {
        public string Name { get; set; } = string.Empty;
        public string IP { get; set; } = string.Empty;
        public bool InverterGiro { get; set; } = false;
    }
}
