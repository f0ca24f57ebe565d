using softhubVersion;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SofthubInstaller
{
    public partial class secondWindow : System.Windows.Forms.Form
    {
        bool jump;
        int publictime;
        int softHubtime;
        bool update;
        private static string logFile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\AppData\\Local\\Temp\\quadevex.log";

        [DllImport("user32.dll", EntryPoint = "MessageBoxTimeoutA")]
        public static extern int MessageBoxTimeoutA(IntPtr hWnd, string msg, string Caps, int type, int Id, int time);

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public secondWindow()
        {
            InitializeComponent();

            //center form with setting text
            using System.Drawing.Graphics g = this.CreateGraphics();
            double formWidth = Convert.ToDouble(this.Width);
            double textWidth = Convert.ToDouble(g.MeasureString(this.Text.Trim(), this.Font).Width);
            int count = Convert.ToInt32((formWidth - textWidth) / 2.5);
            string whitespace = " ";
            whitespace = whitespace.PadRight(count / 4);
            this.Text = whitespace + this.Text.Trim();
            TopMost = true;
            checkStauts();
        }

        private void checkStauts()
        {
            TopMost = false;
            jump = true;
            publictime = softHubtime = 500;
            Task getPublicTime = new Task(() =>
            {
                Thread.Sleep(10000);
                publictime = 10000;
                softHubtime = 3000;
            });
            Task getSofthubStatus = new Task(() =>
            {
                while (jump)
                {
                    Thread.Sleep(softHubtime);
                    softHubStatus();
                }
            });
            Task getSerial = new Task(() =>
            {
                while (jump)
                {
                    Thread.Sleep(publictime);
                    serialNumber();
                }
            });

            Task getVidooStatus = new Task(() =>
            {
                while (jump)
                {
                    Thread.Sleep(publictime);
                    vidooStatus();
                }
            });
            Task getUserNameStauts = new Task(() =>
            {
                while (jump)
                {
                    Thread.Sleep(publictime);
                    usernameStauts();
                }
            });
            Task getUpdate = new Task(() =>
            {
                while (jump)
                {
                    Thread.Sleep(600000);
                    updateStatus();
                }
            });
            getPublicTime.Start();
            getSofthubStatus.Start();
            getSerial.Start();
            getVidooStatus.Start();
            getUserNameStauts.Start();
            getUpdate.Start();
        }

        private void softHubStatus()
        {
            string softhubStatus = getResult("docker ps -a -f name=orchestrator-vhubzz");
            // The status loops run on pool threads: the controls are changed on the form's thread.
            this.Invoke(new Action(() =>
            {
                if (softhubStatus.Contains("Exited") || !softhubStatus.Contains("orchestrator"))
                {
                    labelSoftHubStatus.Text = "Stopped";
                    labelStatus.Image = global::Softhub.Properties.Resources.pending_reboot;
                }
                else
                {
                    labelSoftHubStatus.Text = "Running...";
                    labelStatus.Image = global::Softhub.Properties.Resources.Checkmark;
                }
            }));
        }

        private void serialNumber()
        {
            string serialnum = getResult("docker exec vhub  cat /var/log/firmware/ha-uid.log |grep 'quadeVex hub serial'");
            if (serialnum.Contains("serial"))
            {
                var serial = serialnum.Substring(serialnum.Length - 14);
                this.Invoke(new Action(() => labelSerialStauts.Text = serial));
            }
        }

        private void vidooStatus()
        {
            string vdstatus = getResult("docker inspect -f {{.Args}} orchestrator-vhubzz");
            this.Invoke(new Action(() =>
            {
                if (vdstatus.Contains("vidoo"))
                {
                    labelVidooStatus.Text = "Yes";
                    buttonOpenVidooUI.Enabled = true;
                }
                else
                {
                    labelVidooStatus.Text = "No";
                    buttonOpenVidooUI.Enabled = false;
                }
            }));
        }

        //Docker stop and Docker rm 
        private void DockerStopAndRemoveOrchestratorVhubzz()
        {
            Task.Run(delegate ()
            {
                int timeout;
                if (labelVidooStatus.Text == "Yes")
                {
                    timeout = 10_000;
                }
                else
                {
                    timeout = 4_000;
                }
                MessageBoxTimeoutA(IntPtr.Zero, "Softhub is exiting\r\nplease wait for a minute ...", "tip", 0, 0, timeout);
            });
            OnlyDockerStopAndRemoveOrchestratorVhubzz();
        }

        private void OnlyDockerStopAndRemoveOrchestratorVhubzz()
        {
            Installer.RunWsl("docker stop -t 60 orchestrator-vhubzz", true);
            Installer.RunWsl("docker rm orchestrator-vhubzz", true);
        }

        private void usernameStauts()
        {
            string getUserName = getResult("docker inspect orchestrator-vhubzz|grep username|tail -n 1");
            if (getUserName.Contains("username"))
            {
                var user = getUserName.Substring(27);
                var username = user.Substring(0, user.Length - 3);
                this.Invoke(new Action(() => labelUserNameStauts.Text = username));
            }
        }

        private void updateStatus()
        {
            //get softhub version  id
            string container_ID = getResult("docker container inspect -f {{.Image}} orchestrator-vhubzz");
            //get the laster version of softhub

            Installer.RunWsl("docker pull us-east4-docker.pkg.dev/your-project-id/softhub/orchestrator:latest", true);
            string orc_image_ID = getResult("docker inspect  -f {{.Id}} us-east4-docker.pkg.dev/your-project-id/softhub/orchestrator:latest");

            if (container_ID != orc_image_ID)
            {
                this.Invoke(new Action(() => labelUpdateTip.Text = "Detect new version, please update"));
                update = true;
            }
            else
            {
                update = false;
            }
        }

        //get wsl Result
        private string getResult(string args, bool nowindow = true, bool err = false)
        {
            using System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = "wsl.exe ";
            p.StartInfo.Arguments = args;
            p.StartInfo.UseShellExecute = false;
            if (nowindow)
            {
                p.StartInfo.CreateNoWindow = true;
            }
            p.StartInfo.RedirectStandardOutput = true;
            p.Start();
            p.WaitForExit();
            return p.StandardOutput.ReadToEnd();
        }

        //get wsl Result Wait
        static String GetWSLResultWait(string args)
        {
            using System.Diagnostics.Process p = new System.Diagnostics.Process()
            {
                StartInfo = { FileName = "wsl.exe ", Arguments = args, UseShellExecute = false, CreateNoWindow = true, RedirectStandardError = true, RedirectStandardOutput = true }
            };
            p.Start();
            // Standard error is read alongside, so a child writing much to it never blocks on a full pipe.
            var error = p.StandardError.ReadToEndAsync();
            p.WaitForExit(100);
            return p.StandardOutput.ReadToEnd() + error.Result;
        }

        private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            DockerStopAndRemoveOrchestratorVhubzz();
            Environment.Exit(0);
        }


        private void jumpMainWindows()
        {
            jump = false;
            MainWindows firstWindow = new MainWindows();
            this.Hide();
            firstWindow.Show();
        }

        private void buttonOpenEZLogic_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://portal.example/");
        }

        private void buttonOpenVidooUI_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://localhost");
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            DockerStopAndRemoveOrchestratorVhubzz();
            this.Invoke(new Action(() =>
            {
                jumpMainWindows();
            }));
        }

        private void buttonReset_Click(object sender, EventArgs e)
        {
            DialogResult result = System.Windows.Forms.MessageBox.Show("This operation will remove current softhub, do you want to create a new softhub?", "tip", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                DockerStopAndRemoveOrchestratorVhubzz();
                Installer.RunWsl("docker volume rm compose_vhub_data compose_vidoo_postgresql", true);
                this.Invoke(new Action(() =>
                {
                    jumpMainWindows();
                }));
            }
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {

            MessageBoxTimeoutA(IntPtr.Zero, "Check new version", "tip", 0, 0, 2000);
            updateStatus();
            labelUpdateTip.Text = "";
            if (!update)
            {
                System.Windows.Forms.MessageBox.Show("It is the latest version", "tip", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
            else
            {
                // get current docker image env
                string env = getResult("docker inspect --format='{{.Config.Cmd}}' orchestrator-vhubzz |tr -d '[]'");
                MessageBoxTimeoutA(IntPtr.Zero, "Start update", "tip", 0, 0, 4000);
                //docker stop,remove container
                OnlyDockerStopAndRemoveOrchestratorVhubzz();

                //docker run with new image and env
                getResult("docker run -d --net host -v /var/run/docker.sock:/var/run/docker.sock --restart=always --name orchestrator-vhubzz us-east4-docker.pkg.dev/your-project-id/softhub/orchestrator:latest " + env);
                //docker remove old image
                getResult("docker images|awk '$1 == \"us-east4-docker.pkg.dev/your-project-id/softhub/orchestrator\" && $2 ~ \"none\"{print $3}'|xargs docker rmi");

                update = false;
                System.Windows.Forms.MessageBox.Show("Update to the latest version", "tip", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
        }

        private void buttonExit_Click(object sender, EventArgs e)
        {
            DockerStopAndRemoveOrchestratorVhubzz();
            Environment.Exit(0);
        }

        private void buttonOpenLogs_Click(object sender, EventArgs e)
        {
            try
            {
                writeLog();
                openlog();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        private void writeLog()
        {
            string dis = "\r\n----------------------------------------------------------------\r\n";
            string dockerInfo = GetWSLResultWait("docker info");
            string dcoker_env = GetWSLResultWait("docker exec orchestrator-vhubzz env |grep VERSION ");
            string dockerStatus = GetWSLResultWait("docker ps -a");
            string orchestratorLogs = GetWSLResultWait("docker logs orchestrator-vhubzz");
            string VhubLogs = GetWSLResultWait("docker logs vhub");
            string mqttLogs = GetWSLResultWait("docker logs mqtt");

            string vhubfirmwareLog = GetWSLResultWait("docker exec -w /var/log/firmware/ vhub cat ha-uid.log ha-backupd.log ha-cloud_devices.log ha-extensions_manager.log ha-hardware_manager.log ha-luupd.log ha-restart.log ha-vidoo4hubd.log migration.log spread_watchdog.log vhub_manager.log ha-camerasd.log ha-cored.log ha-external_controllers.log ha-luad.log ha-networkd.log ha-scenes_manager.log ha-update_manager.log install_default_packages.log spread.log");
            if (labelVidooStatus.Text == "Yes")
            {
                Installer.wirteLog("start get log postgresql");
                var postgresql = GetWSLResultWait("docker logs postgresql");
                Installer.wirteLog("start get log ezlomlwebui");
                var ezlomlwebui = GetWSLResultWait("docker logs ezlomlwebui");
                Installer.wirteLog("start get log compose-nginx-1");
                var nginx = GetWSLResultWait("docker logs compose-nginx-1");
                Installer.wirteLog("start get log ezlomlapi");
                var ezlomlapi = GetWSLResultWait("docker logs ezlomlapi");
                Installer.wirteLog("start get log ezloml");
                var ezloml = GetWSLResultWait("docker logs ezloml");
                Installer.wirteLog("start get log all");
                var logs = System.Text.Encoding.UTF8.GetBytes("SoftHub Version\r\n" + SoftHubVersion.Version + "\r\n" + dis + "\r\norchestrator version\r\n" + dcoker_env + dis + "\r\ndocker ps\r\n" + dockerStatus + dis + "\r\norchestrator-vhubzz logs\r\n" + orchestratorLogs + dis + "\r\nvhub logs\r\n" + VhubLogs + dis + "\r\nvhub firmwave logs\r\n" + vhubfirmwareLog + dis + "\r\nmqtt logs\r\n" + mqttLogs + dis + "\r\npostgresql logs\r\n" + postgresql + dis + "\r\nezlomlwebui logs\r\n" + ezlomlwebui + dis + "\r\nnginx logs\r\n" + nginx + dis + "\r\nezlomlapi logs\r\n" + ezlomlapi + dis + "\r\nezloml log\r\ns" + ezloml + dis + "\r\ndocker info\r\n" + dockerInfo);
                Installer.wirteLog("start write log all");
                File.WriteAllBytes(logFile, logs);
            }
            else
            {
                var logs = System.Text.Encoding.UTF8.GetBytes("SoftHub Version\r\n" + SoftHubVersion.Version + "\r\n" + dis + "\r\norchestrator version\r\n" + dcoker_env + dis + "\r\ndocker ps\r\n" + dockerStatus + dis + "\r\norchestrator-vhubzz logs\r\n" + orchestratorLogs + dis + "\r\nvhub logs\r\n" + VhubLogs + dis + "\r\nvhub firmwave logs\r\n" + vhubfirmwareLog + dis + "\r\nmqtt logs\r\n" + mqttLogs + dis + "\r\ndocker info\r\n" + dockerInfo);
                File.WriteAllBytes(logFile, logs);
            }
        }

        private void openlog()
        {
            System.Diagnostics.Process.Start("notepad.exe", logFile);
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(secondWindow));
            this.labelSoftHubStatus = new System.Windows.Forms.Label();
            this.labelSerialStauts = new System.Windows.Forms.Label();
            this.labelSerial = new System.Windows.Forms.Label();
            this.labelVidooStatus = new System.Windows.Forms.Label();
            this.labelVidoo = new System.Windows.Forms.Label();
            this.buttonOpenEZLogic = new System.Windows.Forms.Button();
            this.buttonStop = new System.Windows.Forms.Button();
            this.buttonOpenVidooUI = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.labelUserNameStauts = new System.Windows.Forms.Label();
            this.labelUserName = new System.Windows.Forms.Label();
            this.buttonExit = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelUpdateTip = new System.Windows.Forms.Label();
            this.buttonOpenLogs = new System.Windows.Forms.Button();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelSoftHubStatus
            // 
            this.labelSoftHubStatus.BackColor = System.Drawing.SystemColors.Menu;
            this.labelSoftHubStatus.Font = new System.Drawing.Font("Cascadia Code", 12F);
            this.labelSoftHubStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelSoftHubStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelSoftHubStatus.Location = new System.Drawing.Point(469, 26);
            this.labelSoftHubStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSoftHubStatus.Name = "labelSoftHubStatus";
            this.labelSoftHubStatus.Size = new System.Drawing.Size(108, 26);
            this.labelSoftHubStatus.TabIndex = 30;
            this.labelSoftHubStatus.Text = "Running...";
            this.labelSoftHubStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelSerialStauts
            // 
            this.labelSerialStauts.BackColor = System.Drawing.SystemColors.Menu;
            this.labelSerialStauts.Font = new System.Drawing.Font("Cascadia Code", 12F);
            this.labelSerialStauts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelSerialStauts.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelSerialStauts.Location = new System.Drawing.Point(85, 82);
            this.labelSerialStauts.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSerialStauts.Name = "labelSerialStauts";
            this.labelSerialStauts.Size = new System.Drawing.Size(92, 21);
            this.labelSerialStauts.TabIndex = 30;
            this.labelSerialStauts.Text = "000000000";
            this.labelSerialStauts.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelSerial
            // 
            this.labelSerial.AutoSize = true;
            this.labelSerial.Font = new System.Drawing.Font("Cascadia Code SemiBold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSerial.Location = new System.Drawing.Point(13, 82);
            this.labelSerial.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSerial.Name = "labelSerial";
            this.labelSerial.Size = new System.Drawing.Size(73, 21);
            this.labelSerial.TabIndex = 31;
            this.labelSerial.Text = "Serial:";
            // 
            // labelVidooStatus
            // 
            this.labelVidooStatus.BackColor = System.Drawing.SystemColors.Menu;
            this.labelVidooStatus.Font = new System.Drawing.Font("Cascadia Code", 12F);
            this.labelVidooStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelVidooStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelVidooStatus.Location = new System.Drawing.Point(73, 131);
            this.labelVidooStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelVidooStatus.Name = "labelVidooStatus";
            this.labelVidooStatus.Size = new System.Drawing.Size(45, 21);
            this.labelVidooStatus.TabIndex = 30;
            this.labelVidooStatus.Text = "NO";
            this.labelVidooStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelVidoo
            // 
            this.labelVidoo.AutoSize = true;
            this.labelVidoo.Font = new System.Drawing.Font("Cascadia Code SemiBold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelVidoo.Location = new System.Drawing.Point(13, 131);
            this.labelVidoo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelVidoo.Name = "labelVidoo";
            this.labelVidoo.Size = new System.Drawing.Size(64, 21);
            this.labelVidoo.TabIndex = 31;
            this.labelVidoo.Text = "Vidoo:";
            // 
            // buttonOpenEZLogic
            // 
            this.buttonOpenEZLogic.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.buttonOpenEZLogic.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.buttonOpenEZLogic.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonOpenEZLogic.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonOpenEZLogic.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonOpenEZLogic.ForeColor = System.Drawing.Color.White;
            this.buttonOpenEZLogic.Location = new System.Drawing.Point(448, 59);
            this.buttonOpenEZLogic.Name = "buttonOpenEZLogic";
            this.buttonOpenEZLogic.Size = new System.Drawing.Size(147, 33);
            this.buttonOpenEZLogic.TabIndex = 32;
            this.buttonOpenEZLogic.Text = "Open EZLogic";
            this.buttonOpenEZLogic.UseVisualStyleBackColor = false;
            this.buttonOpenEZLogic.Click += new System.EventHandler(this.buttonOpenEZLogic_Click);
            // 
            // buttonStop
            // 
            this.buttonStop.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonStop.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonStop.Location = new System.Drawing.Point(18, 360);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(147, 33);
            this.buttonStop.TabIndex = 32;
            this.buttonStop.Text = "Stop";
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // buttonOpenVidooUI
            // 
            this.buttonOpenVidooUI.BackColor = System.Drawing.SystemColors.HotTrack;
            this.buttonOpenVidooUI.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonOpenVidooUI.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonOpenVidooUI.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonOpenVidooUI.ForeColor = System.Drawing.Color.White;
            this.buttonOpenVidooUI.Location = new System.Drawing.Point(448, 98);
            this.buttonOpenVidooUI.Name = "buttonOpenVidooUI";
            this.buttonOpenVidooUI.Size = new System.Drawing.Size(147, 33);
            this.buttonOpenVidooUI.TabIndex = 32;
            this.buttonOpenVidooUI.Text = "Open Vidoo UI";
            this.buttonOpenVidooUI.UseVisualStyleBackColor = false;
            this.buttonOpenVidooUI.Click += new System.EventHandler(this.buttonOpenVidooUI_Click);
            // 
            // buttonReset
            // 
            this.buttonReset.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonReset.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonReset.Location = new System.Drawing.Point(230, 360);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(147, 33);
            this.buttonReset.TabIndex = 32;
            this.buttonReset.Text = "Reset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.BackColor = System.Drawing.Color.MediumSeaGreen;
            this.buttonUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonUpdate.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonUpdate.ForeColor = System.Drawing.Color.White;
            this.buttonUpdate.Location = new System.Drawing.Point(448, 137);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(147, 33);
            this.buttonUpdate.TabIndex = 32;
            this.buttonUpdate.Text = "Update";
            this.buttonUpdate.UseVisualStyleBackColor = false;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // labelUserNameStauts
            // 
            this.labelUserNameStauts.BackColor = System.Drawing.SystemColors.Menu;
            this.labelUserNameStauts.Font = new System.Drawing.Font("Cascadia Code", 12F);
            this.labelUserNameStauts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelUserNameStauts.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelUserNameStauts.Location = new System.Drawing.Point(114, 37);
            this.labelUserNameStauts.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelUserNameStauts.Name = "labelUserNameStauts";
            this.labelUserNameStauts.Size = new System.Drawing.Size(289, 21);
            this.labelUserNameStauts.TabIndex = 30;
            this.labelUserNameStauts.Text = "UserName";
            this.labelUserNameStauts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelUserName
            // 
            this.labelUserName.AutoSize = true;
            this.labelUserName.Font = new System.Drawing.Font("Cascadia Code SemiBold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUserName.Location = new System.Drawing.Point(13, 37);
            this.labelUserName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new System.Drawing.Size(101, 21);
            this.labelUserName.TabIndex = 31;
            this.labelUserName.Text = "UserName：";
            this.labelUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // buttonExit
            // 
            this.buttonExit.BackColor = System.Drawing.Color.OrangeRed;
            this.buttonExit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonExit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonExit.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonExit.ForeColor = System.Drawing.Color.White;
            this.buttonExit.Location = new System.Drawing.Point(448, 360);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(147, 33);
            this.buttonExit.TabIndex = 32;
            this.buttonExit.Text = "Exit";
            this.buttonExit.UseVisualStyleBackColor = false;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 444);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 10, 0);
            this.statusStrip1.Size = new System.Drawing.Size(616, 22);
            this.statusStrip1.TabIndex = 51;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusLabel1.Enabled = false;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(430, 17);
            this.toolStripStatusLabel1.Text = "                                              ©2022 Northwind Labs";
            // 
            // labelStatus
            // 
            this.labelStatus.BackColor = System.Drawing.SystemColors.Menu;
            this.labelStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelStatus.Image = global::Softhub.Properties.Resources.running;
            this.labelStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelStatus.Location = new System.Drawing.Point(445, 26);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(28, 30);
            this.labelStatus.TabIndex = 52;
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelUpdateTip
            // 
            this.labelUpdateTip.AutoSize = true;
            this.labelUpdateTip.Font = new System.Drawing.Font("Cascadia Code", 10F);
            this.labelUpdateTip.Location = new System.Drawing.Point(15, 177);
            this.labelUpdateTip.Name = "labelUpdateTip";
            this.labelUpdateTip.Size = new System.Drawing.Size(0, 18);
            this.labelUpdateTip.TabIndex = 53;
            // 
            // buttonOpenLogs
            // 
            this.buttonOpenLogs.BackColor = System.Drawing.Color.Coral;
            this.buttonOpenLogs.Cursor = System.Windows.Forms.Cursors.Hand;
            this.buttonOpenLogs.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonOpenLogs.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonOpenLogs.ForeColor = System.Drawing.Color.White;
            this.buttonOpenLogs.Location = new System.Drawing.Point(448, 177);
            this.buttonOpenLogs.Name = "buttonOpenLogs";
            this.buttonOpenLogs.Size = new System.Drawing.Size(147, 33);
            this.buttonOpenLogs.TabIndex = 32;
            this.buttonOpenLogs.Text = "Open Logs";
            this.buttonOpenLogs.UseVisualStyleBackColor = false;
            this.buttonOpenLogs.Click += new System.EventHandler(this.buttonOpenLogs_Click);
            // 
            // secondWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Menu;
            this.ClientSize = new System.Drawing.Size(616, 466);
            this.Controls.Add(this.labelUpdateTip);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.buttonOpenLogs);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.buttonReset);
            this.Controls.Add(this.buttonStop);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.buttonOpenVidooUI);
            this.Controls.Add(this.buttonOpenEZLogic);
            this.Controls.Add(this.labelSerial);
            this.Controls.Add(this.labelVidoo);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.labelSerialStauts);
            this.Controls.Add(this.labelVidooStatus);
            this.Controls.Add(this.labelUserNameStauts);
            this.Controls.Add(this.labelSoftHubStatus);
            this.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "secondWindow";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SoftHub " + SoftHubVersion.Version;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        private System.Windows.Forms.Label labelSoftHubStatus;
        private System.Windows.Forms.Label labelSerialStauts;
        private System.Windows.Forms.Label labelSerial;
        private System.Windows.Forms.Label labelVidooStatus;
        private System.Windows.Forms.Label labelVidoo;
        private System.Windows.Forms.Button buttonOpenEZLogic;
        private System.Windows.Forms.Button buttonStop;
        private System.Windows.Forms.Button buttonOpenVidooUI;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.Button buttonUpdate;
        private System.Windows.Forms.Label labelUserNameStauts;
        private System.Windows.Forms.Label labelUserName;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.StatusStrip statusStrip1;
        public System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelUpdateTip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.Button buttonOpenLogs;
    }
}
