/*
 * Checks what the main window logs and selects at start. Driver.Start with no lines deletes
 * config.cfg, covering the missing-file case; otherwise it writes the given lines.
 */
using System.IO;

namespace Semi_Welvidor_IP.Tests;

public class StartTests
{
    [Fact]
    public void WithoutConfigFile_CreatesItWithTheDefaultDevice()
    {
        using var form = Driver.Start();

        Assert.Contains("Arquivo de configuração não encontrado. Criando novo...", Driver.Log(form));
        // The created file holds only the default device, with no modo line.
        Assert.Equal(new[] { "EQUIPMENT:Equipamento Padrão|192.168.0.100|False" }, File.ReadAllLines(Driver.ConfigPath));
    }

    [Fact]
    public void WithConfigFile_SelectsTheFirstDevice()
    {
        using var form = Driver.Start("modo=1", "EQUIPMENT:Portaria|10.1.1.1|False", "EQUIPMENT:Garagem|10.1.1.2|True");

        // Of two devices, the first one's address and reversed flag are selected.
        Assert.Equal("10.1.1.1", Globais.IPEquipamento);
        Assert.False(Globais.InverterGiro);
        Assert.Contains("Configurações carregadas - 2 equipamentos cadastrados", Driver.Log(form));
    }
}
