/*
 * Checks that the main window's release buttons send POST /liberacaoGiro with a libera code to the
 * selected device and log the outcome. Each test writes config.cfg through Driver.Start, with
 * device lines shaped as EQUIPMENT:name|address|reversed, then clicks a button. The request
 * finishes asynchronously, so WaitForLog pumps the message loop until the expected log line
 * appears. Device records every request line it receives, so a test can check which device got
 * which codes and in what order.
 */
using System.Net;

namespace Semi_Welvidor_IP.Tests;

public class ReleaseTests
{
    [Fact]
    public void EachButton_PostsItsCodeToTheDevice()
    {
        using var device = new Device();
        using var form = Driver.Start($"EQUIPMENT:Portaria|{device.Address}|False");

        Driver.Click(form, "Liberar Entrada");
        Assert.Contains("Sucesso: Catraca liberada para Entrada", Driver.WaitForLog(form, "Sucesso: Catraca liberada para Entrada"));
        Driver.Click(form, "Liberar Saída");
        Assert.Contains("Sucesso: Catraca liberada para Saída", Driver.WaitForLog(form, "Sucesso: Catraca liberada para Saída"));
        Driver.Click(form, "Liberar Ambos");
        Assert.Contains("Sucesso: Catraca liberada para Ambos", Driver.WaitForLog(form, "Sucesso: Catraca liberada para Ambos"));

        // The clicks go Entrada, Saída, Ambos, so the expected order 2, 3, 1 shows that Entrada
        // maps to 2, Saída to 3 and Ambos to 1.
        Assert.Equal(new[] { "POST /liberacaoGiro?libera=2", "POST /liberacaoGiro?libera=3", "POST /liberacaoGiro?libera=1" }, device.Requests);
    }

    [Fact]
    public void ReversedDevice_SwapsEntryForExit()
    {
        using var device = new Device();
        // True in the third field marks the device as reversed.
        using var form = Driver.Start($"EQUIPMENT:Portaria|{device.Address}|True");

        Driver.Click(form, "Liberar Entrada");

        Assert.Contains("Sucesso: Catraca liberada para Saída", Driver.WaitForLog(form, "Sucesso"));
        // On a reversed device Entrada sends code 3 and is logged as Saída.
        Assert.Equal(new[] { "POST /liberacaoGiro?libera=3" }, device.Requests);
    }

    [Fact]
    public void TwoDevices_TheDialogChoosesWhereToSend()
    {
        using var first = new Device();
        using var second = new Device();
        using var form = Driver.Start($"EQUIPMENT:Portaria|{first.Address}|False", $"EQUIPMENT:Garagem|{second.Address}|False");

        // With two devices a modal dialog asks where to send. PerformClick does not return until
        // that dialog closes, so the answer runs from the timer that Click starts. Index 1 picks
        // the second config line, Garagem.
        Driver.Click(form, "Liberar Ambos", dialog =>
        {
            Driver.All(dialog).OfType<ComboBox>().Single().SelectedIndex = 1;
            Driver.Click(dialog, "OK");
        });
        Assert.Contains("Sucesso: Catraca liberada para Ambos", Driver.WaitForLog(form, "Sucesso"));
        Assert.Equal(new[] { "POST /liberacaoGiro?libera=1" }, second.Requests);

        // Closing the dialog without OK sends nothing.
        Driver.Click(form, "Liberar Entrada", dialog => dialog.Close());
        // The text is meant never to appear, so this waits the full second. The log must not name
        // the button, and neither device may get a request.
        Assert.DoesNotContain("Liberar Entrada", Driver.WaitForLog(form, "Liberar Entrada", 1));
        Assert.Empty(first.Requests);
        // Second still holds only the earlier Ambos request.
        Assert.Single(second.Requests);
    }

    [Fact]
    public void Failures_AreLogged()
    {
        // An empty address field is rejected before anything is sent, so the log is read at once
        // without waiting.
        using (var form = Driver.Start("EQUIPMENT:Portaria||False"))
        {
            Driver.Click(form, "Liberar Entrada");
            Assert.Contains("Erro: IP do equipamento não configurado.", Driver.Log(form));
        }

        // FreePort releases the port it found, so nothing listens there and the connection fails.
        using (var form = Driver.Start($"EQUIPMENT:Portaria|127.0.0.1:{Driver.FreePort()}|False"))
        {
            Driver.Click(form, "Liberar Entrada");
            Assert.Contains("Falha na comunicação:", Driver.WaitForLog(form, "Falha na comunicação:"));
        }

        using (var device = new Device(HttpStatusCode.InternalServerError))
        using (var form = Driver.Start($"EQUIPMENT:Portaria|{device.Address}|False"))
        {
            Driver.Click(form, "Liberar Entrada");
            Assert.Contains("Erro no servidor: InternalServerError", Driver.WaitForLog(form, "Erro no servidor"));
        }

        // A null status makes Device record the request but never answer. The elapsed-time check
        // expects the form to give up after no less than 4.5 seconds.
        using (var device = new Device(status: null))
        using (var form = Driver.Start($"EQUIPMENT:Portaria|{device.Address}|False"))
        {
            var sent = DateTime.Now;
            Driver.Click(form, "Liberar Entrada");
            Assert.Contains("Tempo de espera esgotado", Driver.WaitForLog(form, "Tempo de espera esgotado", 10));
            Assert.InRange((DateTime.Now - sent).TotalSeconds, 4.5, 10);
        }
    }
}
