/*
 * Builds the main window, which keeps a timestamped log and sends entry, exit or both release
 * commands over HTTP to one of a list of configured devices. At startup the device list and
 * key=value settings are read from config.cfg beside the executable. The configuration dialog
 * edits, adds and removes devices and writes the file back. currentEquipmentIndex tracks the
 * selected device, and UpdateCurrentEquipment copies that device's IP and direction flag into
 * Globais, which the release path reads. Each release button stores its command code in Tag; the
 * shared click handler may ask which device to use, swaps the entry and exit codes when the
 * direction is inverted, then posts the request.
 */
using System.Net.Http;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace Semi_Welvidor_IP
{
    public class Form1 : Form
    {
        /// <summary>
        /// Read-only log box; it is created in CreateFormComponents and written only through
        /// ReceberTexto.
        /// </summary>
        private TextBox txtLog;
        /// <summary>
        /// Resolved against the executable's base directory, not the working directory, so the same
        /// file is found however the program is launched.
        /// </summary>
        private string configFilePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "config.cfg");
        /// <summary>
        /// Global key=value lines from the file, kept so SalvarConfiguracao writes them back; a
        /// later duplicate key overwrites the earlier one.
        /// </summary>
        private Dictionary<string, string> configs = new Dictionary<string, string>();
        /// <summary>
        /// Devices in file order; their positions are the indexes used by currentEquipmentIndex and
        /// by the picker's combo box.
        /// </summary>
        private List<Equipment> equipments = new List<Equipment>();
        /// <summary>
        /// Position of the selected device, shared by the configuration dialog, the device picker
        /// and the send path; each handler that changes it keeps it within 0..Count-1.
        /// </summary>
        private int currentEquipmentIndex;
        /// <summary>
        /// Designer component container; Dispose only disposes it when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null!;

        public Form1()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the 740x460 size and the font set here replace
            // the designer's 424x424 client size.
            CreateFormComponents();
            // Must follow CreateFormComponents: loading logs through ReceberTexto, which needs
            // txtLog to exist.
            CarregarConfiguracao();
        }

        /// <summary>
        /// Builds the log box and a panel of four buttons in code; the three release buttons share
        /// LiberarCatraca_Click and differ only in the command code stored in Tag.
        /// </summary>
        private void CreateFormComponents()
        {
            // Form properties
            this.Text = "Semi welvidor IP - JALLEVO";
            this.Size = new Size(740, 460);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Font = new Font("Segoe UI", 9);

            // TextBox para logs
            txtLog = new TextBox
            {
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                Location = new Point(20, 20),
                Size = new Size(680, 250),
                ReadOnly = true,
                Font = new Font("Consolas", 9)
            };

            // Panel for buttons
            var buttonPanel = new Panel
            {
                Location = new Point(20, 280),
                Size = new Size(680, 100),
                BorderStyle = BorderStyle.FixedSingle
            };

            // Configuração button
            var btnConfig = new Button
            {
                Text = "Configuração",
                Location = new Point(20, 20),
                Size = new Size(150, 60),
                BackColor = Color.LightGray,
                Font = new Font(this.Font, FontStyle.Bold)
            };
            btnConfig.Click += ConfigurarIP_Click;

            // Liberar Entrada button
            var btnEntrada = new Button
            {
                Text = "Liberar Entrada",
                Location = new Point(180, 20),
                Size = new Size(150, 60),
                BackColor = Color.LightGreen,
                Tag = "2"
            };
            // Tag "2" is sent as the entry code, or as "3" when the selected device has
            // InverterGiro set.
            btnEntrada.Click += LiberarCatraca_Click;

            // Liberar Saída button
            var btnSaida = new Button
            {
                Text = "Liberar Saída",
                Location = new Point(340, 20),
                Size = new Size(150, 60),
                BackColor = Color.LightCoral,
                Tag = "3"
            };
            // Tag "3" is the exit code and is swapped with "2" in the same way.
            btnSaida.Click += LiberarCatraca_Click;

            // Liberar Ambos button
            var btnAmbos = new Button
            {
                Text = "Liberar Ambos",
                Location = new Point(500, 20),
                Size = new Size(150, 60),
                BackColor = Color.LightBlue,
                Tag = "1"
            };
            // Tag "1" releases both directions and is never swapped.
            btnAmbos.Click += LiberarCatraca_Click;

            buttonPanel.Controls.Add(btnConfig);
            buttonPanel.Controls.Add(btnEntrada);
            buttonPanel.Controls.Add(btnSaida);
            buttonPanel.Controls.Add(btnAmbos);

            this.Controls.Add(txtLog); // Adicionar o TextBox de logs ao formulário
            this.Controls.Add(buttonPanel); // Adicionar o painel de botões ao formulário
        }

        /// <summary>
        /// File format: a line starting "EQUIPMENT:" is Name|IP|InverterGiro. Otherwise a line that
        /// splits into exactly two parts on '=' is a global setting. Other lines are ignored.
        /// </summary>
        private void CarregarConfiguracao()
        {
            // Any exception while reading or parsing is logged and stops loading; devices added
            // before the failure stay in the list, and Globais is not updated.
            try
            {
                if (File.Exists(configFilePath))
                {
                    var linhas = File.ReadAllLines(configFilePath);
                    // Starts from an empty list, so the file alone defines the devices.
                    equipments.Clear();

                    foreach (var linha in linhas)
                    {
                        // Every line is split, but EQUIPMENT lines are tested first, so an '='
                        // inside a device line does not turn it into a setting; a setting whose
                        // value contains '=' splits into three parts and is dropped.
                        var dados = linha.Split('=');
                        if (linha.StartsWith("EQUIPMENT:"))
                        {
                            // Equipamentos
                            var equipmentData = linha.Substring(10).Split('|');
                            // Needs at least a name and an IP after the 10-character "EQUIPMENT:"
                            // prefix. "EQUIPMENT:A|B|True" yields Name A, IP B and InverterGiro
                            // true, while "EQUIPMENT:A" has only one part and is skipped. Parts
                            // after the third are ignored.
                            if (equipmentData.Length >= 2)
                            {
                                // A third field must be text that bool.Parse accepts, such as the
                                // "True" or "False" that SalvarConfiguracao writes; any other text
                                // throws into the catch below.
                                var equipment = new Equipment
                                {
                                    Name = equipmentData[0],
                                    IP = equipmentData[1],
                                    InverterGiro = equipmentData.Length > 2 ? bool.Parse(equipmentData[2]) : false
                                };
                                equipments.Add(equipment);
                            }
                        }
                        else if (dados.Length == 2)
                        {
                            // Configurações globais
                            configs[dados[0]] = dados[1];
                        }
                    }

                    // Se não houver equipamentos, criar um padrão
                    if (equipments.Count == 0)
                    {
                        // A file with no valid device lines still gets one default device, so
                        // index 0 below always exists; unlike the missing-file case, nothing is
                        // saved here.
                        equipments.Add(new Equipment 
                        { 
                            Name = "Equipamento Padrão", 
                            IP = "192.168.0.100", 
                            InverterGiro = false 
                        });
                    }

                    // Por padrão, usar o primeiro equipamento
                    currentEquipmentIndex = 0;
                    // Publishes device 0's IP and direction flag to Globais before any command can
                    // be sent.
                    UpdateCurrentEquipment();

                    ReceberTexto($"Configurações carregadas - {equipments.Count} equipamentos cadastrados");
                }
                else
                {
                    ReceberTexto("Arquivo de configuração não encontrado. Criando novo...");
                    equipments.Add(new Equipment 
                    { 
                        Name = "Equipamento Padrão", 
                        IP = "192.168.0.100", 
                        InverterGiro = false 
                    });
                    currentEquipmentIndex = 0;
                    UpdateCurrentEquipment();
                    // Writes the default device at once, with no settings, so the file exists on
                    // the next start.
                    SalvarConfiguracao();
                }
            }
            catch (Exception ex)
            {
                ReceberTexto("Erro ao carregar configuração: " + ex.Message);
            }
        }

        /// <summary>
        /// Rewrites the whole file: settings lines first, then one EQUIPMENT line per device in
        /// list order. These are the formats CarregarConfiguracao reads, so a save followed by a
        /// load restores the list and its order.
        /// </summary>
        private void SalvarConfiguracao()
        {
            try
            {
                var linhas = new List<string>();
                
                // Salvar configurações globais
                foreach (var config in configs)
                {
                    linhas.Add($"{config.Key}={config.Value}");
                }

                // Salvar equipamentos
                foreach (var equipment in equipments)
                {
                    // The bool interpolates as "True" or "False", which bool.Parse reads back.
                    linhas.Add($"EQUIPMENT:{equipment.Name}|{equipment.IP}|{equipment.InverterGiro}");
                }

                // WriteAllLines replaces any existing file; on failure the error is only logged
                // and the in-memory list stays as it was.
                File.WriteAllLines(configFilePath, linhas);
                ReceberTexto("Configurações salvas com sucesso");
            }
            catch (Exception ex)
            {
                ReceberTexto("Erro ao salvar configurações: " + ex.Message);
            }
        }

        /// <summary>
        /// Modal editor over the equipments list. The arrows move currentEquipmentIndex and reload
        /// the fields, Adicionar and Remover change the list immediately, and Salvar copies the
        /// fields into the device at the current index, publishes it to Globais and writes the
        /// file. The dialog opens on the currently selected device.
        /// </summary>
        private void ConfigurarIP_Click(object? sender, EventArgs? e)
        {
            // Criar formulário de configuração
            using var configForm = new Form()
            {
                Text = "Configurações dos Equipamentos",
                Size = new Size(500, 400),
                StartPosition = FormStartPosition.CenterParent,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false
            };

            var lblNome = new Label { Text = "Nome:", Location = new Point(20, 20), Size = new Size(80, 20) };
            // The Count checks cover an empty list, which only occurs when loading threw before
            // any device was added.
            var txtNome = new TextBox
            {
                Text = equipments.Count > 0 ? equipments[currentEquipmentIndex].Name : "",
                Location = new Point(100, 20),
                Size = new Size(280, 20)
            };

            var lblIP = new Label { Text = "IP:", Location = new Point(20, 50), Size = new Size(50, 20) };
            var txtIP = new TextBox
            {
                Text = equipments.Count > 0 ? equipments[currentEquipmentIndex].IP : "192.168.0.100",
                Location = new Point(100, 50),
                Size = new Size(280, 20)
            };

            var chkInverterGiro = new CheckBox
            {
                Text = "Inverter Sentido",
                Location = new Point(20, 90),
                Size = new Size(200, 40),
                Checked = equipments.Count > 0 ? equipments[currentEquipmentIndex].InverterGiro : false
            };

            // Initial Enabled states follow the rules the handlers below recompute after each
            // change: back needs an earlier device, forward needs a later one, and remove needs at
            // least two devices.
            var btnAnterior = new Button
            {
                Text = "<",
                Location = new Point(20, 140),
                Size = new Size(40, 40),
                Enabled = currentEquipmentIndex > 0
            };

            var btnProximo = new Button
            {
                Text = ">",
                Location = new Point(70, 140),
                Size = new Size(40, 40),
                Enabled = currentEquipmentIndex < equipments.Count - 1
            };

            // Shows a 1-based position; for example, index 0 of 3 devices reads "1 de 3".
            var lblPosicao = new Label
            {
                Text = $"{currentEquipmentIndex + 1} de {equipments.Count}",
                Location = new Point(120, 145),
                Size = new Size(100, 20)
            };

            var btnAdicionar = new Button
            {
                Text = "Adicionar Equipamento",
                Location = new Point(20, 200),
                Size = new Size(180, 40)
            };

            var btnRemover = new Button
            {
                Text = "Remover Equipamento",
                Location = new Point(220, 200),
                Size = new Size(180, 40),
                Enabled = equipments.Count > 1
            };

            var btnOk = new Button
            {
                Text = "Salvar",
                Location = new Point(20, 270),
                Size = new Size(180, 40),
                DialogResult = DialogResult.OK
            };

            var btnCancel = new Button
            {
                Text = "Cancelar",
                Location = new Point(220, 270),
                Size = new Size(180, 40),
                DialogResult = DialogResult.Cancel
            };

            // Moving only changes currentEquipmentIndex and the fields. Unsaved edits are replaced
            // by the next device's values, and Globais keeps the previous device until Salvar.
            btnAnterior.Click += (s, ev) =>
            {
                if (currentEquipmentIndex > 0)
                {
                    currentEquipmentIndex--;
                    txtNome.Text = equipments[currentEquipmentIndex].Name;
                    txtIP.Text = equipments[currentEquipmentIndex].IP;
                    chkInverterGiro.Checked = equipments[currentEquipmentIndex].InverterGiro;
                    lblPosicao.Text = $"{currentEquipmentIndex + 1} de {equipments.Count}";
                    btnAnterior.Enabled = currentEquipmentIndex > 0;
                    btnProximo.Enabled = currentEquipmentIndex < equipments.Count - 1;
                    btnRemover.Enabled = equipments.Count > 1;
                }
            };

            // Mirrors the back handler, bounded by Count - 1.
            btnProximo.Click += (s, ev) =>
            {
                if (currentEquipmentIndex < equipments.Count - 1)
                {
                    currentEquipmentIndex++;
                    txtNome.Text = equipments[currentEquipmentIndex].Name;
                    txtIP.Text = equipments[currentEquipmentIndex].IP;
                    chkInverterGiro.Checked = equipments[currentEquipmentIndex].InverterGiro;
                    lblPosicao.Text = $"{currentEquipmentIndex + 1} de {equipments.Count}";
                    btnAnterior.Enabled = currentEquipmentIndex > 0;
                    btnProximo.Enabled = currentEquipmentIndex < equipments.Count - 1;
                    btnRemover.Enabled = equipments.Count > 1;
                }
            };

            // Appends a default device and selects it. The file is not written here, and Globais
            // still holds the previously published device.
            btnAdicionar.Click += (s, ev) =>
            {
                var novoEquipamento = new Equipment
                {
                    Name = "Novo Equipamento",
                    IP = "192.168.0.100",
                    InverterGiro = false
                };
                equipments.Add(novoEquipamento);
                currentEquipmentIndex = equipments.Count - 1;
                txtNome.Text = novoEquipamento.Name;
                txtIP.Text = novoEquipamento.IP;
                chkInverterGiro.Checked = novoEquipamento.InverterGiro;
                lblPosicao.Text = $"{currentEquipmentIndex + 1} de {equipments.Count}";
                btnAnterior.Enabled = currentEquipmentIndex > 0;
                // The new device is last, so nothing follows it.
                btnProximo.Enabled = false;
                btnRemover.Enabled = equipments.Count > 1;
            };

            btnRemover.Click += (s, ev) =>
            {
                if (equipments.Count > 1)
                {
                    // After RemoveAt the following device takes the same index. Only when the last
                    // one was removed does the index step back. Globais follows it, so no command
                    // goes to the removed device.
                    equipments.RemoveAt(currentEquipmentIndex);
                    // For example, removing index 2 of three devices leaves two, so the index
                    // moves to 1; removing index 0 keeps index 0, which is now the former second
                    // device. The file is not rewritten here.
                    if (currentEquipmentIndex >= equipments.Count)
                        currentEquipmentIndex = equipments.Count - 1;
                    UpdateCurrentEquipment();
                    txtNome.Text = equipments[currentEquipmentIndex].Name;
                    txtIP.Text = equipments[currentEquipmentIndex].IP;
                    chkInverterGiro.Checked = equipments[currentEquipmentIndex].InverterGiro;
                    lblPosicao.Text = $"{currentEquipmentIndex + 1} de {equipments.Count}";
                    btnAnterior.Enabled = currentEquipmentIndex > 0;
                    btnProximo.Enabled = currentEquipmentIndex < equipments.Count - 1;
                    btnRemover.Enabled = equipments.Count > 1;
                }
            };

            // Writes only when both name and IP are non-blank; the button's DialogResult closes
            // the dialog either way.
            btnOk.Click += (s, ev) =>
            {
                if (!string.IsNullOrWhiteSpace(txtNome.Text) && !string.IsNullOrWhiteSpace(txtIP.Text))
                {
                    if (currentEquipmentIndex >= 0 && currentEquipmentIndex < equipments.Count)
                    {
                        equipments[currentEquipmentIndex].Name = txtNome.Text;
                        equipments[currentEquipmentIndex].IP = txtIP.Text;
                        equipments[currentEquipmentIndex].InverterGiro = chkInverterGiro.Checked;
                    }
                    
                    // Publishes the edited device, then writes every device, including any added
                    // or removed in this session.
                    UpdateCurrentEquipment();
                    SalvarConfiguracao();
                }
            };

            configForm.Controls.Add(lblNome);
            configForm.Controls.Add(txtNome);
            configForm.Controls.Add(lblIP);
            configForm.Controls.Add(txtIP);
            configForm.Controls.Add(chkInverterGiro);
            configForm.Controls.Add(btnAnterior);
            configForm.Controls.Add(btnProximo);
            configForm.Controls.Add(lblPosicao);
            configForm.Controls.Add(btnAdicionar);
            configForm.Controls.Add(btnRemover);
            configForm.Controls.Add(btnOk);
            configForm.Controls.Add(btnCancel);

            // Blocks until the dialog closes; the using then disposes the dialog together with its
            // child controls.
            configForm.ShowDialog();
        }

        /// <summary>
        /// Copies the selected device's IP and direction flag into Globais, which the send path
        /// reads instead of the list. An empty list or an out-of-range index leaves Globais and the
        /// log unchanged.
        /// </summary>
        private void UpdateCurrentEquipment()
        {
            if (equipments.Count > 0 && currentEquipmentIndex >= 0 && currentEquipmentIndex < equipments.Count)
            {
                var currentEquipment = equipments[currentEquipmentIndex];
                Globais.IPEquipamento = currentEquipment.IP;
                Globais.InverterGiro = currentEquipment.InverterGiro;
                
                ReceberTexto($"Equipamento selecionado: {currentEquipment.Name} ({currentEquipment.IP}) - Giro Invertido: {currentEquipment.InverterGiro}");
            }
        }

        /// <summary>
        /// Shared by the three release buttons. It picks the device, asking only when there are
        /// several, turns the button's Tag into a command code and awaits the HTTP send.
        /// </summary>
        private async void LiberarCatraca_Click(object? sender, EventArgs? e)
        {
            if (equipments.Count == 0)
            {
                ReceberTexto("Erro: Nenhum equipamento configurado.");
                return;
            }

            // Mostrar diálogo para selecionar equipamento
            if (equipments.Count > 1)
            {
                // Lists devices in list order, so the combo box index equals the list index.
                using var selectForm = new Form()
                {
                    Text = "Selecionar Equipamento",
                    Size = new Size(500, 230),
                    StartPosition = FormStartPosition.CenterParent,
                    FormBorderStyle = FormBorderStyle.FixedDialog
                };

                var lblInstrucao = new Label 
                { 
                    Text = "Selecione o equipamento:", 
                    Location = new Point(20, 10), 
                    Size = new Size(250, 30) 
                };
                var cmbEquipment = new ComboBox
                {
                    Location = new Point(20, 50),
                    Size = new Size(430, 30),
                    DropDownStyle = ComboBoxStyle.DropDownList
                };
                cmbEquipment.Items.AddRange(equipments.Select(x => $"{x.Name} ({x.IP})").ToArray());
                cmbEquipment.SelectedIndex = currentEquipmentIndex;

                var btnSelecionar = new Button
                {
                    Text = "OK",
                    Location = new Point(20, 100),
                    Size = new Size(430, 50),
                    DialogResult = DialogResult.OK
                };

                selectForm.Controls.Add(lblInstrucao);
                selectForm.Controls.Add(cmbEquipment);
                selectForm.Controls.Add(btnSelecionar);

                // Closing the picker any way other than OK cancels the release without sending
                // anything.
                if (selectForm.ShowDialog() == DialogResult.OK)
                {
                    // The choice stays selected for later commands and for the configuration
                    // dialog.
                    currentEquipmentIndex = cmbEquipment.SelectedIndex;
                    UpdateCurrentEquipment();
                }
                else
                {
                    return;
                }
            }

            // se o inverter do gíro for true, inverter o comando 2 e 3
            var acao = ((Button)sender!).Tag.ToString();
            // Only codes 2 and 3 are swapped: with InverterGiro true, the Liberar Entrada button
            // (Tag "2") sends libera=3 and logs Saída, while code 1 passes through unchanged.
            if (Globais.InverterGiro)
            {
                if (acao == "2")
                    acao = "3";
                else if (acao == "3")
                    acao = "2";
            }

            await EnviarComandoCatraca(acao);
        }

        /// <summary>
        /// Posts an empty body to the address in Globais, with the code as the libera query value,
        /// and logs the outcome; no exception reaches the caller.
        /// </summary>
        private async Task EnviarComandoCatraca(string acao)
        {
            if (string.IsNullOrWhiteSpace(Globais.IPEquipamento))
            {
                ReceberTexto("Erro: IP do equipamento não configurado.");
                return;
            }

            var url = $"http://{Globais.IPEquipamento}/liberacaoGiro?libera={acao}";

            // A new client is created for each command and disposed when the method returns.
            using var client = new HttpClient();
            try
            {
                // A request that takes longer than 5 seconds is cancelled and ends in the
                // TaskCanceledException branch.
                client.Timeout = TimeSpan.FromSeconds(5);
                // The label is only for the log; the device receives the raw code.
                var acaoDescricao = acao switch
                {
                    "1" => "Ambos",
                    "2" => "Entrada",
                    "3" => "Saída",
                    _ => "Desconhecido"
                };
                ReceberTexto($"Enviando comando para {equipments[currentEquipmentIndex].Name}: Liberar {acaoDescricao} (Código: {acao})...");
                var response = await client.PostAsync(url, new StringContent(""));

                // Any 2xx status counts as success; any other status is logged by its code, with
                // no retry.
                if (response.IsSuccessStatusCode)
                {
                    ReceberTexto($"Sucesso: Catraca liberada para {acaoDescricao}");
                }
                else
                {
                    ReceberTexto($"Erro no servidor: {response.StatusCode}");
                }
            }
            catch (HttpRequestException ex)
            {
                ReceberTexto($"Falha na comunicação: {ex.Message}");
            }
            catch (TaskCanceledException)
            {
                ReceberTexto("Tempo de espera esgotado. Verifique a conexão com o equipamento.");
            }
            catch (Exception ex)
            {
                ReceberTexto($"Erro inesperado: {ex.Message}");
            }
        }

        /// <summary>
        /// Appends a timestamped line to the log. When called from a non-UI thread, it first
        /// re-invokes itself on the UI thread and waits, so callers can log from any thread.
        /// </summary>
        private void ReceberTexto(string mensagem)
        {
            if (txtLog.InvokeRequired)
            {
                txtLog.Invoke(new Action<string>(ReceberTexto), mensagem);
                return;
            }
            
            txtLog.AppendText($"{DateTime.Now:HH:mm:ss} - {mensagem}\r\n");
            // Keeps the newest line visible.
            txtLog.ScrollToCaret();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: font-based autoscaling, no maximize box and no icon. It runs before
        /// CreateFormComponents overrides the size.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 424);
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
