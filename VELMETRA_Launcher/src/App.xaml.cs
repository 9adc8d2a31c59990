/*
 * Runs the launcher as a single instance: it parses command-line switches into fields, shows a
 * splash window and runs the startup sequence on a BackgroundWorker whose progress messages update
 * the splash. The worker checks the local database (seeding it from a bundled copy if needed) and
 * its version, applies URL and protocol overrides, checks the settings folder, then, when online,
 * verifies the licence and runs the updater before starting the main executable. Dialogs are run
 * on the UI thread through Dispatcher.Invoke, so the worker blocks until the user closes them.
 * When the worker completes, for whatever reason, the app shuts down, and OnExit relaunches the
 * launcher if AutoUpdate.IsLanceurMAJ is set.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using VELMETRA_Launcher.Classes;
using IxneVio;
using ZalraNex;
using PridaTec;
using System.Management;
using static PridaTec.Parameter;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using System.IO;

namespace VELMETRA_Launcher
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Value that the first element returned by VerifiMaLicence must equal; any other value
		/// stops the launch in VerifierLicenceOACT.
		/// </summary>
		public const string JetonLicenceValide = "OK";
		/// <summary>
		/// Named mutex created and owned in OnStartup; while it exists, a second launcher gets
		/// createNew false and quits.
		/// </summary>
		private System.Threading.Mutex _mutex;
		private Wnd_Splash _splashWindow;
		private VELMETRA_Launcher.ViewModels.SplashScreenViewModel _splashWindowViewModel;
		private Views.InfosClientView _infosClientView;
		private BackgroundWorker _bgw;
		private VELMETRA_Launcher.Views.BoiteDialogueView _boiteDialogueView;
		private VELMETRA_Launcher.ViewModels.BoiteDialogueViewModel _boiteDialogueViewModel;
		private bool _BetaVersion;
		private bool _ForceChangeContact;
		private bool _ChangeURLServerUpdate;
		private bool _ChangeURLServiceLicence;
		private string _URLServiceLicence;
		private string _URLServerUpdate;
		/// <summary>
		/// Null when neither -EnableHTTPS nor -DisableHTTPS was given; the protocol then comes from
		/// the licence in VerifierLicenceOACT. True forces https and false forces http.
		/// </summary>
		private bool? _ForceHTTPS;

		internal System.Threading.Mutex LauncherMutex { 
		    get { 
		        return this._mutex;
		    }
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			try{
                base.OnStartup(e);
				//Gestion des arguments :
				if (e.Args != null){
					// Arguments are scanned in order and unknown ones are ignored; if both HTTPS
					// switches appear, the last one wins. For the URL switches the next argument
					// is read as the value, but the index is not advanced, so that value is also
					// tested as a switch. If the value is missing, the flag is still set but the
					// URL stays null, and DoWork then skips the update.
					for(int i = 0; i < e.Args.Length; i++){
						switch(e.Args[i]){
							case "-Beta":
								this._BetaVersion = true;
							break;
							case "-ChangeContact":
								this._ForceChangeContact = true;
							break;
							case "-ChangeURLServiceLicence":
								this._ChangeURLServiceLicence = true;
								if (e.Args.Length > i+1)
									this._URLServiceLicence = e.Args[i+1];
							break;
							case "-ChangeURLServerUpdate":
								this._ChangeURLServerUpdate = true;
								if (e.Args.Length > i+1)
									this._URLServerUpdate = e.Args[i+1];
							break;
							case "-DisableHTTPS":
								this._ForceHTTPS = false;
							break;
							case "-EnableHTTPS":
								this._ForceHTTPS = true;
							break;
						}
					}
				}
    
				// createNew is true only when no other process already holds a mutex with this
				// name.
				this._mutex = new System.Threading.Mutex(true, "VELMETRA_Launcher", out bool createNew);
    
				if (createNew)
				{
					_splashWindow = new Wnd_Splash();
					_splashWindowViewModel = new VELMETRA_Launcher.ViewModels.SplashScreenViewModel();
					_splashWindow.DataContext = _splashWindowViewModel;
					// The splash is shown before the worker starts, so progress reports have a
					// window to update.
					_splashWindow.Show();
		    
					_bgw = new BackgroundWorker();
					// Lets progress reports reach _bgw_ProgressChanged, which writes them to the
					// splash.
					_bgw.WorkerReportsProgress = true;
					_bgw.DoWork += _bgw_DoWork;
					_bgw.RunWorkerCompleted += _bgw_RunWorkerCompleted;
					_bgw.ProgressChanged += _bgw_ProgressChanged;
		    
					// RunWorkerAsync returns at once; the splash keeps the app alive until
					// _bgw_RunWorkerCompleted shuts it down.
					_bgw.RunWorkerAsync();
				}
				else
				{
					// Called on the UI thread here, so the dialog is modal and Shutdown runs only
					// after the user closes it.
					AfficherBoiteDialogue(VELMETRA_Launcher.Ressources.Messages.APPLICATION_TITLE, VELMETRA_Launcher.Ressources.Messages.MESSAGE_DEJALANCE, true);
					this.Shutdown();
				}
			}catch(Exception ex)
			{
			    // Any failure during startup ends the application without a message.
			    this.Shutdown();
			}
		}

		protected override void OnExit(ExitEventArgs e)
		{
			// The mutex is released before the launcher's own executable is started again, so the
			// new process gets createNew true instead of the already-running message.
			if(AutoUpdate.IsLanceurMAJ)
			{
				this._mutex.Dispose();
				Process.Start(System.Windows.Forms.Application.ExecutablePath);
			}
			base.OnExit(e);
		}

		private void _bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// BackgroundWorker raises this on the thread that started it, so the splash can be
			// updated directly; scrolling keeps the latest line visible.
			this._splashWindowViewModel.Chargement = string.Format("{0}", e.UserState);
			this._splashWindow.scrollViewer.ScrollToBottom();
		}

		private void _bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Every way out of DoWork, including early returns and caught exceptions, ends here
			// and closes the launcher.
			this.Shutdown();
		}

		private void _bgw_DoWork(object sender, DoWorkEventArgs e)
		{
			string erreurConnexion = null;
			try
			{
                ApplicationConfiguration.Log("Lancement...");
				NotifyUI.SendStringNotifyToUI(this._bgw, VELMETRA_Launcher.Ressources.Messages.CHARGEMENT_INIT_VERIF_CONFIG);
	    
                ApplicationConfiguration.Log("this.VerifierConnexionBDD()");
				// If the database cannot be reached and a bundled seed database exists but the
				// target file does not, the runtime package is installed through msiexec in
				// passive mode, logging next to the executable. The seed is then copied into place
				// and the check runs again. If the target file already exists, only the retry
				// happens.
				if(!VerifierConnexionBDD())
				{
				    String PreConfigDatabasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VELMETRAInit.sdf");
				    if (System.IO.File.Exists(PreConfigDatabasePath) && !System.IO.File.Exists("C:\\VELMETRA\\Parametrage\\VELMETRA.sdf")){
				        String MSIPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SSCERuntime_x86-ENU.msi");
				        String LogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SSCE.log");
				        Process process = Process.Start("msiexec", "/l \"" + LogPath + "\" /passive /i \"" + MSIPath + "\"");
				        
				        // The copy and the second check must wait until the installer has
				        // finished.
				        process.WaitForExit();
				        
				        process.Close();
				        
				        // Copies without overwriting; the condition above ensures the target was
				        // absent.
				        System.IO.File.Copy(PreConfigDatabasePath, "C:\\VELMETRA\\Parametrage\\VELMETRA.sdf");
				    }
				    if(!VerifierConnexionBDD()){
				        AfficherBoiteDialogue(VELMETRA_Launcher.Ressources.Messages.BDD_INVALIDE_TITLE, VELMETRA_Launcher.Ressources.Messages.BDD_INVALIDE_MESSAGE, true);
				        return;
				    }
				}
				
                Utils.LogDebug("new SystemController().VerifDatabaseVersion()");
				// The schema version is checked only after a connection has been confirmed.
				new SystemController().VerifDatabaseVersion();
				
				// Overrides are written to the parameter store before any network call, so the
				// licence check and the updater read the new URLs.
				if(this._ChangeURLServiceLicence && ! string.IsNullOrEmpty(this._URLServiceLicence))
				{
				    Utils.LogDebug("Changing URLServiceLicence to " + this._URLServiceLicence);
				    new ParameterController().Update(ApplicationParameters.URLServiceLicence, this._URLServiceLicence);
				}
				if(this._ChangeURLServerUpdate && ! string.IsNullOrEmpty(this._URLServerUpdate))
				{
				    Utils.LogDebug("Changing URLServerUpdate to " + this._URLServerUpdate);
				    new ParameterController().Update(ApplicationParameters.URLServerUpdate, this._URLServerUpdate);
				}
				if(this._ForceHTTPS.HasValue){
				    Utils.LogDebug("Changing to use " + (this._ForceHTTPS.Value ? "HTTPS" : "HTTP"));
				    String URLServiceLicence = new ParameterController().getValue(ApplicationParameters.URLServiceLicence);
				    String URLServerUpdate = new ParameterController().getValue(ApplicationParameters.URLServerUpdate);
				    
				    if(this._ForceHTTPS.Value){
				        URLServiceLicence = URLServiceLicence.Replace("http://", "https://");
				        URLServerUpdate = URLServerUpdate.Replace("http://", "https://");
				    }else{
				        URLServiceLicence = URLServiceLicence.Replace("https://", "http://");
				        URLServerUpdate = URLServerUpdate.Replace("https://", "http://");
				    }
				    new ParameterController().Update(ApplicationParameters.URLServiceLicence, URLServiceLicence);
				    new ParameterController().Update(ApplicationParameters.URLServerUpdate, URLServerUpdate);
				    
				    Boolean IsConnected = false;
				    string jetonCreationApp = Context.Current.CurrentLicence.donneJeton(out IsConnected);
				    
				    if(IsConnected){
				        Context.Current.CurrentLicence.setProtocol(jetonCreationApp, this._ForceHTTPS.Value ? "https://" : "http://");
				    }
				}
		    
                ApplicationConfiguration.Log("this.DossierParametrageValide()");
				// Stops the launch if the settings folder is invalid; the check also creates the
				// Projects subfolder.
				if(!DossierParametrageValide())
				{
					AfficherBoiteDialogue(VELMETRA_Launcher.Ressources.Messages.REPERTOIRE_INVALIDE_TITLE, VELMETRA_Launcher.Ressources.Messages.REPERTOIRE_INVALIDE_MESSAGE, true);
					return;
				}
		    
                ApplicationConfiguration.Log("COM_Protect oProtect = new COM_Protect();");
				new COM_Protect();
		    
				NotifyUI.SendStringNotifyToUI(this._bgw, VELMETRA_Launcher.Ressources.Messages.CHARGEMENT_INIT_RECHERCHE_CNX_RESEAU);
		    
				// When online, the licence is checked and then the updater runs. A true result
				// from UpdateFiles ends the sequence without launching the main program, and
				// OnExit then checks AutoUpdate.IsLanceurMAJ.
				if(Context.Current.isInternetConnected(out erreurConnexion))
				{
					NotifyUI.SendStringNotifyToUI(this._bgw, VELMETRA_Launcher.Ressources.Messages.CHARGEMENT_CNX_RESEAU_TROUVE);
		    
					ApplicationConfiguration.Log("this.VerifierLicenceOACT(_bgw)");

					// Si il a de la connexion : 
					if (!VerifierLicenceOACT(this._bgw))
					{
						return;
					}
		    
                    ApplicationConfiguration.Log("AutoUpdate.UpdateFiles(_bgw)");

					if (AutoUpdate.UpdateFiles(this._bgw, this._BetaVersion))
					{
						return;
					}
		    
                    ApplicationConfiguration.Log("Après this.VerifierLicenceOACT(_bgw)");
				}
				else
				{
					// When offline, no licence check or update runs; the launch continues only if
					// a contact is already stored, and otherwise the exception is caught below.
					if (Context.Current.CurrentContact == null)
					{
						throw new Exception("Erreur de connexion à Internet ; Aucun contact initialisé.");
					}
				}

                ApplicationConfiguration.Log("bLanceApplication");

				NotifyUI.SendStringNotifyToUI(this._bgw, VELMETRA_Launcher.Ressources.Messages.CHARGEMENT_LANCEMENT_APPLICATION);
                ApplicationConfiguration.Log("this.Lancement_VELMETRA()");

				// If the launch fails, the message goes to the splash, but the worker completes
				// right after and the app shuts down.
				if (!Lancement_VELMETRA()){
					NotifyUI.SendStringNotifyToUI(this._bgw, VELMETRA_Launcher.Ressources.Messages.MESSAGE_APPLICATION_NOTFOUND);
				}
			}
			catch (Exception ex)
			{
				// Any failure in the sequence is shown as a plain message box, after which the
				// worker completes.
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Returns false when the executable is absent from the working directory or when its major
		/// version differs from the launcher's. Example: 3.2 and 3.5 launch, while 4.0 against 3.5
		/// shows the version dialog.
		/// </summary>
		private bool Lancement_VELMETRA()
		{
			bool bOk = true;
			if (File.Exists("VELMETRA.EXE")){

			    if (System.Reflection.AssemblyName.GetAssemblyName("VELMETRA.EXE").Version.Major == System.Reflection.AssemblyName.GetAssemblyName("VELMETRA_Launcher.EXE").Version.Major){
			        ProcessStartInfo startInfo = new ProcessStartInfo { FileName = "VELMETRA.EXE" };
			        // The argument is the current short time, a fixed text and the time again,
			        // encrypted by EncDec.Encrypt with a fixed key.
			        startInfo.Arguments = Classes.EncDec.Encrypt(DateTime.Now.ToShortTimeString() + "VELMETRA_2011_Launcher" + DateTime.Now.ToShortTimeString(), "VELMETRA_2011_Launcher");
			        startInfo.WorkingDirectory = System.IO.Directory.GetCurrentDirectory();
					
			        Process.Start(startInfo);
					
			        // Polls for the named mutex up to 501 times, about 100 ms apart (roughly 50
			        // s); OpenExisting throws until the mutex exists, and the exception is
			        // ignored. Once the mutex is found, the loop waits 1.1 s more and ends. The
			        // result stays true whether or not the mutex appeared.
			        System.Threading.Mutex mutex = null;
			        for (ulong i = 0; mutex == null && i <= 500; i++)
			        {
			            try
			            {
			                mutex = System.Threading.Mutex.OpenExisting("VELMETRA_isready");
			                if (mutex != null) System.Threading.Thread.Sleep(1000);
			            }
			            catch {}
			            System.Threading.Thread.Sleep(100);
			        }
			    }else{
				    AfficherBoiteDialogue(VELMETRA_Launcher.Ressources.Messages.APPLICATION_TITLE, VELMETRA_Launcher.Ressources.Messages.OACT_LAUNCHER_OACT_VERSION_DIFFERENTE, true);
			        bOk = false;
			    }
			}
			else
				bOk = false;
			return bOk;
		}

		/// <summary>
		/// The database counts as reachable when loading the contact does not throw; any exception
		/// is traced and turned into false.
		/// </summary>
		private bool VerifierConnexionBDD()
		{
			try{
				new ContactController().getContact();
				return true;
			}catch (Exception ex){
				IxneVio.Utils.Trace("VerifierConnexionBDD", ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Shows the client information form modally on the UI thread; the worker waits in Invoke
		/// until the form closes. The view model's handler closes the form only on a true result.
		/// </summary>
		private void AfficheEcranInfosClient()
		{
			// Execute le code dans le thread de GUI
			Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new System.Action(() =>
			{
				this._infosClientView = new Views.InfosClientView();
				var v = new ViewModels.InfosClientViewModel();
				v.ResponseHandler = (result) =>
				{
					if (result)
						this._infosClientView.Close();
				};
				this._infosClientView.DataContext = v;
				this._infosClientView.Owner = Application.Current.MainWindow;
				this._infosClientView.ShowDialog();
			}));
		}

		/// <summary>
		/// Valid only when the ApplicationFilesPath folder exists and has a direct subfolder named
		/// exactly "Parametrage" (case-sensitive). In that case a missing "Projects" subfolder is
		/// created and the method returns true. Example: C:\X containing Parametrage returns true
		/// and creates C:\X\Projects.
		/// </summary>
		private bool DossierParametrageValide()
		{
			bool bResultat = false;
			var dossier = new DirectoryInfo(Context.Current.Parameters(ApplicationParameters.ApplicationFilesPath));
			if (dossier.Exists)
			{
				foreach (DirectoryInfo d in dossier.GetDirectories())
				{
					if (d.Name == "Parametrage")
					{
						bResultat = true;
						break;
					}
				}
				if (bResultat)
				{
					var di = new DirectoryInfo(System.IO.Path.Combine(Context.Current.Parameters(ApplicationParameters.ApplicationFilesPath), "Projects"));
					if (!di.Exists)
					{
						di.Create();
					}
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// With _okOnlyReponse true only OK is visible, otherwise Yes and No. No answer is
		/// returned, and every caller here passes true.
		/// </summary>
		private void AfficherBoiteDialogue(string _titreMessage, string _message, bool _okOnlyReponse)
		{
			// Execute le code dans le thread de GUI
			Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
			{
				this._boiteDialogueView = new VELMETRA_Launcher.Views.BoiteDialogueView();
				this._boiteDialogueView.Owner = Application.Current.MainWindow;
				this._boiteDialogueViewModel = new ViewModels.BoiteDialogueViewModel();
				this._boiteDialogueViewModel.Message = _message;
				this._boiteDialogueViewModel.TitreMessage = _titreMessage;
				if (_okOnlyReponse)
				{
					this._boiteDialogueViewModel.OkVisibility = System.Windows.Visibility.Visible;
					this._boiteDialogueViewModel.NonVisibility = System.Windows.Visibility.Collapsed;
					this._boiteDialogueViewModel.OuiVisibility = System.Windows.Visibility.Collapsed;
				}
				else
				{
					this._boiteDialogueViewModel.OkVisibility = System.Windows.Visibility.Collapsed;
					this._boiteDialogueViewModel.NonVisibility = System.Windows.Visibility.Visible;
					this._boiteDialogueViewModel.OuiVisibility = System.Windows.Visibility.Visible;
				}
				this._boiteDialogueView.DataContext = _boiteDialogueViewModel;
				// The view model closes the dialog only when it reports true; until then
				// ShowDialog blocks the caller of Invoke.
				this._boiteDialogueViewModel.ResponseHandlerFermerBoiteDialogue = (result) =>
				{
					if (result)
						this._boiteDialogueView.Close();
				};
				this._boiteDialogueView.ShowDialog();
			}));
		}

		private bool VerifierLicenceOACT(BackgroundWorker _bgw)
		{
			var ok = false;
			try
			{
                Utils.LogDebug("Verifier la licence OACT");
				NotifyUI.SendStringNotifyToUI(_bgw, VELMETRA_Launcher.Ressources.Messages.CHARGEMENT_INIT_VERIF_LICENCE);
				// The form is shown when no contact is stored or when -ChangeContact was given;
				// the contact is then read again.
				if (Context.Current.CurrentContact == null || this._ForceChangeContact == true)
				{
                    Utils.LogDebug("Contact not found ... Display form.");
					AfficheEcranInfosClient();
				}
				if (Context.Current.CurrentContact != null)
				{
				    Utils.LogDebug("Contact found. ("+ZalraNex.Context.Current.CurrentContact.CodeContact+")");
					string jetonCreationApp = Context.Current.CurrentLicence.donneJeton(out ok);
				    Utils.LogDebug("Token IsSet : " + ok);
                    
					// When no token is obtained, the string returned by donneJeton is shown as the
					// message.
					if (!ok)
					{
					    Utils.LogDebug("License not found.");
						AfficherBoiteDialogue(VELMETRA_Launcher.Ressources.Messages.APPLICATION_TITLE, jetonCreationApp, true);
						return false;
					}
					string[] msgs = Context.Current.CurrentLicence.VerifiMaLicence(jetonCreationApp);
				    Utils.LogDebug("First return : " + msgs[0] + "; second return : "+msgs[1]);
					// msgs[0] must equal "OK"; msgs[1] carries the server's message, and when it
					// is empty the generic expiry text is used.
					if (msgs[0] != JetonLicenceValide)
					{
					    Utils.LogDebug("Invalide license.");
						if (msgs[1] == "")
							AfficherBoiteDialogue(VELMETRA_Launcher.Ressources.Messages.APPLICATION_TITLE, VELMETRA_Launcher.Ressources.Messages.LICENCE_EXPIRE_MESSAGE + "\r\n" + VELMETRA_Launcher.Ressources.Messages.RAPPROCHEMENT_ADMIN_MESSAGE, true);
						else
							AfficherBoiteDialogue(VELMETRA_Launcher.Ressources.Messages.APPLICATION_TITLE, msgs[1] + "\r\n" + VELMETRA_Launcher.Ressources.Messages.RAPPROCHEMENT_ADMIN_MESSAGE, true);
						return false;
					}
					// A case-insensitive "attention" prefix in msgs[1] is a warning only: it is
					// shown with each "#" replaced by " - ", and the launch goes on. The length
					// guard keeps Substring from throwing on shorter strings.
					if (msgs[1].Length >= "attention".Length && msgs[1].Substring(0, "attention".Length).Equals("attention", StringComparison.OrdinalIgnoreCase)){
					    Utils.LogDebug("Warning : "+msgs[1]);
						AfficherBoiteDialogue(VELMETRA_Launcher.Ressources.Messages.APPLICATION_TITLE, msgs[1].Replace("#", " - ") + "\r\n" + VELMETRA_Launcher.Ressources.Messages.RAPPROCHEMENT_ADMIN_MESSAGE, true);
					}

				    if(!this._ForceHTTPS.HasValue){
				        String Protocol =  ZalraNex.Context.Current.CurrentLicence.getProtocol(jetonCreationApp);
				        Utils.LogDebug("Auto protocol : "+Protocol);
				        String URLServiceLicence = new ParameterController().getValue(ApplicationParameters.URLServiceLicence);
				        String URLServerUpdate = new ParameterController().getValue(ApplicationParameters.URLServerUpdate);
				        
				        URLServiceLicence = URLServiceLicence.Replace("http://", Protocol).Replace("https://", Protocol);
				        URLServerUpdate = URLServerUpdate.Replace("http://", Protocol).Replace("https://", Protocol);
				        
				        new ParameterController().Update(ApplicationParameters.URLServiceLicence, URLServiceLicence);
				        new ParameterController().Update(ApplicationParameters.URLServerUpdate, URLServerUpdate);
				    }
				}
				else
				{
				    Utils.LogDebug("Contact not found ... (the second)");
					AfficherBoiteDialogue(VELMETRA_Launcher.Ressources.Messages.APPLICATION_TITLE, VELMETRA_Launcher.Ressources.Messages.DONNEES_IDENTIFICATION_INCORRECT + "\r\n" + VELMETRA_Launcher.Ressources.Messages.RAPPROCHEMENT_ADMIN_MESSAGE, true);
					return false;
				}
			}
			catch (Exception ex)
			{
			    Utils.LogDebug("Exception !");
				// Any exception is shown in the dialog and returns false, so DoWork stops before
				// the updater runs.
				AfficherBoiteDialogue(VELMETRA_Launcher.Ressources.Messages.APPLICATION_TITLE, ex.Message, true);
				return false;
			}
		    Utils.LogDebug("Return true.");
			return true;
		}
	}
}
