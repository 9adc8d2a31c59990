/*
 * Hosts the diagnostic window: the button starts a Diagnostic on a background thread, and the form
 * renders its events as status icons and text. At the start of a run every PictureBox in the panel
 * shows a wait image. Each DiagnosticEnded event then picks the icon for its check, swaps in a
 * success or failure image, and appends a progress line. Because events arrive on the worker
 * thread, every control update goes through Invoke. The button stays disabled from the click until
 * DiagnosticsEnded, so it cannot start a second run meanwhile.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using VelroRen.Properties;

namespace VelroRen
{
    public partial class F_Main : Form
    {
        /// <summary>
        /// Delegate shapes used with Invoke to call ChangeRunButtonStatus and AppendTextboxMessage
        /// on the UI thread.
        /// </summary>
        private delegate void ChangeRunStatus(Boolean Enabled);
        private delegate void AppendMessage(String Message, Boolean WithReturn, Boolean DoubleReturn);

        public F_Main()
        {
            InitializeComponent();

            // Only PictureBoxes directly inside PANEL_MAIN are reset, and the exact type test
            // skips subclasses.
            foreach (Control ctrl in PANEL_MAIN.Controls)
            {
                if (ctrl.GetType() == typeof(PictureBox))
                {
                    ((PictureBox)ctrl).Image = Resources.defaultImage;
                }
            }
        }

        private void B_RUN_Click(object sender, EventArgs e)
        {
            ChangeRunButtonStatus(false);
            TB_RESULT.Text = "";

            foreach (Control ctrl in PANEL_MAIN.Controls)
            {
                if (ctrl.GetType() == typeof(PictureBox))
                {
                    ((PictureBox)ctrl).Image = Resources.wait;
                }
            }

            // A fresh Diagnostic and thread are created per click, with handlers attached before
            // Start so no event is missed.
            Diagnostic oDiagnostic = new Diagnostic();
            oDiagnostic.DiagnosticEnded += new Diagnostic.DiagnosticEnd(oDiagnostic_DiagnosticEnded);
            oDiagnostic.DiagnosticsEnded += new Diagnostic.DiagnosticsEnd(oDiagnostic_DiagnosticsEnded);
            Thread DiagnosticThread = new Thread(oDiagnostic.RunAsynch);
            DiagnosticThread.Start();
        }

        private void AppendTextboxMessage(String Message, Boolean WithReturn, Boolean DoubleReturn)
        {
            // A separator is added only when the box already has text and WithReturn is set: two
            // line breaks with DoubleReturn, one without. The first message of a run therefore
            // starts at the top with no leading blank lines.
            if (TB_RESULT.Text != "" & WithReturn)
            {
                if (DoubleReturn)
                {
                    TB_RESULT.Text += "\r\n\r\n";
                }
                else
                {
                    TB_RESULT.Text += "\r\n";
                }

            }

            TB_RESULT.Text += Message;
        }

        private void ChangeRunButtonStatus(Boolean Enabled)
        {
            B_RUN.Enabled = Enabled;
        }

        #region events

        private void oDiagnostic_DiagnosticsEnded(object sender, EventArgs e)
        {
            // Re-enables the button on the UI thread; Invoke blocks the worker until the update is
            // done.
            this.Invoke(new ChangeRunStatus(ChangeRunButtonStatus), new Object[] { true });
        }

        private void oDiagnostic_DiagnosticEnded(object sender, Diagnostic.DiagnosticEndedEventArgs e)
        {
            PictureBox oPicture = null;

            // The switch only chooses the icon and writes the check's heading; the outcome is
            // appended after it. A Diagnostics value with no case throws on the worker thread.
            switch (e.DiagnosticExecuted)
            {
                case Diagnostic.Diagnostics.Internet:
                    oPicture = IMG_INTERNET;
                    this.Invoke(new AppendMessage(AppendTextboxMessage), new Object[] { "Connexion aux services Web VELMETRA... " , true, true});
                    break;

                case Diagnostic.Diagnostics.FTP:
                    oPicture = IMG_FTP;
                    this.Invoke(new AppendMessage(AppendTextboxMessage), new Object[] { "Test du FTP sur " + Diagnostic.VELMETRAAdress + "... ", true, true });
                    break;

                case Diagnostic.Diagnostics.CPU:
                    oPicture = IMG_CPU;
                    this.Invoke(new AppendMessage(AppendTextboxMessage), new Object[] { "Récupération des identifiants CPU... ", true, true });
                    break;

                case Diagnostic.Diagnostics.MACAddress:
                    oPicture = IMG_MAC;
                    this.Invoke(new AppendMessage(AppendTextboxMessage), new Object[] { "Récupération des adresses MAC... ", true, true });
                    break;

                case Diagnostic.Diagnostics.Database:
                    oPicture = IMG_DATABASE;
                    this.Invoke(new AppendMessage(AppendTextboxMessage), new Object[] { "Test de l'accès à la base de données... ", true, true });
                    break;

                case Diagnostic.Diagnostics.DirectoryRights:
                    oPicture = IMG_DIRRIGHTS;
                    this.Invoke(new AppendMessage(AppendTextboxMessage), new Object[] { "Test des droits sur les répertoires applicatifs... ", true, true });
                    break;

                default:
                    throw new Exception("Erreur VELMETRA - Diagnostic non pris en compte");
            }

            // Outcome text continues the heading line because WithReturn is false. A CPU success
            // with message "CPUID = A\r\n" yields "Récupération des identifiants CPU... OK !\r\n
            // => CPUID = A\r\n"; a null or empty message leaves just "OK !".
            if (e.Success)
            {
                this.Invoke((MethodInvoker)delegate { oPicture.Image = Resources.Success; });

                this.Invoke(new AppendMessage(AppendTextboxMessage), new Object[] { "OK !" + (e.ReturnedMessage != null && e.ReturnedMessage != "" ? "\r\n    => " + e.ReturnedMessage : ""), false, true }); 
            }
            else
            {
                this.Invoke((MethodInvoker)delegate { oPicture.Image = Resources.failure; });
                // On failure "NOK !" ends the heading line, and the error text follows after a
                // single line break.
                this.Invoke(new AppendMessage(AppendTextboxMessage), new Object[] { "NOK !", false, true }); 
                this.Invoke(new AppendMessage(AppendTextboxMessage), new Object[] { "ERREUR : " + e.ReturnedMessage, true, false });
            }
        }

        #endregion

    }
}
