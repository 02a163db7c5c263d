/*
 * Drives the Configuração dialog, which pages through the devices in config.cfg, and checks what
 * Salvar writes back and which device ends up selected in Globais. Configure finds the dialog once
 * it is shown and hands it to the test together with its name box, IP box and single check box.
 * The modo=1 line is not a device, and the tests expect it to survive every rewrite in its place.
 * Globais is static, so each test reads it right after its own actions.
 */
using System.IO;

namespace Semi_Welvidor_IP.Tests;

public class SettingsTests
{
    private const string Global = "modo=1";
    private const string Portaria = "EQUIPMENT:Portaria|10.1.1.1|False";
    private const string Garagem = "EQUIPMENT:Garagem|10.1.1.2|False";

    /// <summary>Opens Configuração; the dialog gets its name box, IP box and Inverter Sentido box.</summary>
    private static void Configure(Form1 form, Action<Form, TextBox, TextBox, CheckBox> answer) =>
        Driver.Click(form, "Configuração", dialog =>
        {
            // All walks the controls depth-first, and the test relies on that order putting the
            // name box first and the IP box second.
            var boxes = Driver.All(dialog).OfType<TextBox>().ToArray();
            answer(dialog, boxes[0], boxes[1], Driver.All(dialog).OfType<CheckBox>().Single());
        });

    [Fact]
    public void Salvar_StoresTheShownDeviceAndSelectsIt()
    {
        using var form = Driver.Start(Global, Portaria, Garagem);

        Configure(form, (dialog, nome, ip, inverter) =>
        {
            // ">" moves from Portaria to the next device.
            Driver.Click(dialog, ">");
            Assert.Equal("Garagem", nome.Text);
            nome.Text = "Garagem Norte";
            ip.Text = "10.1.1.9";
            inverter.Checked = true;
            Driver.Click(dialog, "Salvar");
        });

        // Only the shown device's line is replaced; the other lines keep their text and position.
        // The saved device also becomes the selected one.
        Assert.Equal(new[] { Global, Portaria, "EQUIPMENT:Garagem Norte|10.1.1.9|True" }, File.ReadAllLines(Driver.ConfigPath));
        Assert.Equal("10.1.1.9", Globais.IPEquipamento);
        Assert.True(Globais.InverterGiro);
    }

    [Fact]
    public void AdicionarAndRemover_ChangeTheDeviceLines()
    {
        using var form = Driver.Start(Global, Portaria);

        Configure(form, (dialog, nome, ip, inverter) =>
        {
            Driver.Click(dialog, "Adicionar Equipamento");
            Assert.Equal("Novo Equipamento", nome.Text);
            Driver.Click(dialog, "Salvar");
        });
        Assert.Equal(new[] { Global, Portaria, "EQUIPMENT:Novo Equipamento|192.168.0.100|False" }, File.ReadAllLines(Driver.ConfigPath));

        Configure(form, (dialog, nome, ip, inverter) =>
        {
            // "<" steps back to Portaria, so Remover deletes it and leaves only the new device.
            Driver.Click(dialog, "<");
            Driver.Click(dialog, "Remover Equipamento");
            // The last device left can't be removed.
            Assert.False(Driver.All(dialog).OfType<Button>().Single(b => b.Text == "Remover Equipamento").Enabled);
            Driver.Click(dialog, "Salvar");
        });
        Assert.Equal(new[] { Global, "EQUIPMENT:Novo Equipamento|192.168.0.100|False" }, File.ReadAllLines(Driver.ConfigPath));
    }

    [Fact]
    public void BlankNameOrCancelar_LeavesTheFileAsItWas()
    {
        using var form = Driver.Start(Global, Portaria);

        Configure(form, (dialog, nome, ip, inverter) =>
        {
            // A name of only whitespace counts as blank, and Salvar must then write nothing.
            nome.Text = " ";
            ip.Text = "10.1.1.9";
            Driver.Click(dialog, "Salvar");
        });
        Configure(form, (dialog, nome, ip, inverter) =>
        {
            nome.Text = "Garagem";
            Driver.Click(dialog, "Cancelar");
        });

        Assert.Equal(new[] { Global, Portaria }, File.ReadAllLines(Driver.ConfigPath));
        // The first device stays selected.
        Assert.Equal("10.1.1.1", Globais.IPEquipamento);
    }

    [Fact]
    public void RemoverThenCancelar_ReleasesTheDeviceLeft()
    {
        using var removed = new Device();
        using var left = new Device();
        using var form = Driver.Start($"EQUIPMENT:Portaria|{removed.Address}|False", $"EQUIPMENT:Garagem|{left.Address}|False");

        Configure(form, (dialog, nome, ip, inverter) =>
        {
            // Portaria is shown first, so it is the one removed. Even after Cancelar, the release
            // below must go to Garagem only.
            Driver.Click(dialog, "Remover Equipamento");
            Driver.Click(dialog, "Cancelar");
        });
        Driver.Click(form, "Liberar Entrada");

        Assert.Contains("Sucesso", Driver.WaitForLog(form, "Sucesso"));
        Assert.Empty(removed.Requests);
        Assert.Single(left.Requests);
    }

    [Fact]
    public void NameWithEquals_IsStillADeviceAfterRestart()
    {
        using (var form = Driver.Start(Global, Portaria))
            Configure(form, (dialog, nome, ip, inverter) =>
            {
                // A name containing '=' must still be read back as a device line, not mistaken for
                // a setting such as modo=1.
                nome.Text = "Portão=1";
                Driver.Click(dialog, "Salvar");
            });

        // Constructing a new Form1 re-reads the file that Salvar wrote, and the log is filled
        // without showing the form.
        using var restarted = new Form1();

        Assert.Contains("Equipamento selecionado: Portão=1 (10.1.1.1)", Driver.Log(restarted));
        Assert.Contains("1 equipamentos cadastrados", Driver.Log(restarted));
    }
}
