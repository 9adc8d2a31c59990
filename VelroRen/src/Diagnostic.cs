/*
 * Runs a fixed sequence of six environment checks and reports each outcome through an event. The
 * checks are web service reachability, a TCP connect to port 21 on a fixed host, CPU ID retrieval,
 * MAC address retrieval, database access and directory rights. Run executes them one after another
 * on the calling thread, raising DiagnosticEnded with the check kind, a success flag and a message
 * after each, then DiagnosticsEnded once at the end. A failed check does not stop later ones; it
 * only clears the overall result Run returns. Handlers run on whatever thread called Run, so a UI
 * subscriber must marshal calls to its own thread.
 */
#region Using

using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

using ZalraNex;
using IxneVio;

#endregion

namespace VelroRen
{
    public class Diagnostic
    {
        
		#region variables

        /// <summary>
        /// Host resolved by IsPortOpen; F_Main also shows it in the FTP progress line.
        /// </summary>
        public const string VELMETRAAdress = "www.vendor-host.example";

		#endregion

		#region Events

        public delegate void DiagnosticEnd(object sender, DiagnosticEndedEventArgs e);
        /// <summary>
        /// Raised once per check, in the order Internet, FTP, CPU, MACAddress, Database,
        /// DirectoryRights.
        /// </summary>
        public event DiagnosticEnd DiagnosticEnded;

        public delegate void DiagnosticsEnd(object sender, EventArgs e);
        /// <summary>
        /// Raised once after the last per-check event, whatever the checks returned.
        /// </summary>
        public event DiagnosticsEnd DiagnosticsEnded;
	
		#endregion

		#region Enumarations

        public enum Diagnostics
        {
            FTP,
            CPU,
            MACAddress,
            Internet,
            Database,
            DirectoryRights
        }

		#endregion 

		#region constructors

        public Diagnostic()
        {

        }

		#endregion

		#region Methods

        #region RunAsynch

        /// <summary>
        /// F_Main hands this method to a Thread; it runs Run and discards its result, so callers on
        /// this path learn outcomes only through the events.
        /// </summary>
        public void RunAsynch()
        {
            Run();
        }

        #endregion

		#region Run

        /// <summary>
		/// Run all diagnostics
		/// </summary>
		public Boolean Run()
		{
            Boolean bReturn;
            // Starts true and is only ever cleared, so a single failed check makes Run return
            // false.
            Boolean permissionOK = true;
            string Message = null;
            string strErreur;

			try 
			{

                // The licence service is called only when the connection test passes. Any
                // exception it throws, or the error thrown with strErreur, lands in the catch and
                // becomes the Internet message. The return value of isJetonOK is not read, so
                // reaching the service without an exception counts as success.
                if (Context.Current.isInternetConnected(out strErreur))
                {
                    VelroRen.ServiceLicence.Licence oService = new ServiceLicence.Licence();
                    oService.isJetonOK("");

                    bReturn = true;
                }
                else
                {
                    throw new Exception("Téléchargement impossible : " + strErreur);
                }

			}
			catch (Exception ex)
			{
                Message = ex.Message;
                bReturn = false;
				permissionOK = false;
			}

            if (DiagnosticEnded != null)
            {
                DiagnosticEnded(this, new DiagnosticEndedEventArgs(Diagnostics.Internet, bReturn, Message));
            }

            // Message is overwritten here: null on a successful connect, the socket error text
            // otherwise.
            bReturn = IsPortOpen(21, out Message);
            if (!bReturn)
            {
                permissionOK = false;
            }
            if (DiagnosticEnded != null)
            {
                DiagnosticEnded(this, new DiagnosticEndedEventArgs(Diagnostics.FTP, bReturn, Message));
            }


            bReturn = true;
            try
            {
                Message = "";

                // Builds one line per ID, e.g. IDs "A" and "B" give "CPUID = A\r\nCPUID = B\r\n";
                // an empty list leaves an empty message with success still true.
                foreach (String sCpuID in Utils.getCPUIds())
                {
                    Message += "CPUID = " + sCpuID + "\r\n";
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                bReturn = false;
                permissionOK = false;
            }
            if (DiagnosticEnded != null)
            {
                DiagnosticEnded(this, new DiagnosticEndedEventArgs(Diagnostics.CPU, bReturn, Message));
            }

            bReturn = true;
            try
            {
                Message = "";

                foreach (String sMACAddress in Utils.getMACAddresses())
                {
                    Message += "MAC Address = " + sMACAddress + "\r\n";
                }
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                bReturn = false;
                permissionOK = false;
            }
            if (DiagnosticEnded != null)
            {
                DiagnosticEnded(this, new DiagnosticEndedEventArgs(Diagnostics.MACAddress, bReturn, Message));
            }

            bReturn = true;
            // The controller's test methods return null on success and an error text otherwise, so
            // a non-null result alone marks the check failed.
            Message = (new SystemController()).TestConnexion();
            if (Message != null)
            {
                bReturn = false;
                permissionOK = false;
            }
            if (DiagnosticEnded != null)
            {
                DiagnosticEnded(this, new DiagnosticEndedEventArgs(Diagnostics.Database, bReturn, Message));
            }

            bReturn = true;
            Message = (new SystemController()).TestDirectoryRights();
            if (Message != null)
            {
                bReturn = false;
                permissionOK = false;
            }
            if (DiagnosticEnded != null)
            {
                DiagnosticEnded(this, new DiagnosticEndedEventArgs(Diagnostics.DirectoryRights, bReturn, Message));
            }


            if (DiagnosticsEnded != null)
            {
                DiagnosticsEnded(this, new EventArgs());
            }

            // True only if all six checks succeeded.
            return permissionOK;
		}

		#endregion
	
		#region IsPortOpen

		/// <summary>
		/// Return the state of a specified port
		/// </summary>
		/// <param name="portNumber">the port number (21 for FTP)</param>
		/// <returns>if the port specified is open</returns>
		private Boolean IsPortOpen(Int32 portNumber, out String returnedMessage)
		{
			// Resolves the host, connects by TCP to the first returned address on portNumber, and
			// reports Connected; the using block disposes the socket either way. Only
			// SocketException is caught, turning it into false with its message.
			Boolean bRes = false;
            returnedMessage = null;

			try
			{
				IPAddress[] oDNS = Dns.GetHostAddresses(VELMETRAAdress);
				IPAddress oIP = oDNS[0];

				using (Socket sockCheckFTPIsOpen = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
				{
					sockCheckFTPIsOpen.Connect(oIP, portNumber);

					bRes = sockCheckFTPIsOpen.Connected;

					sockCheckFTPIsOpen.Close();
				}
			}
			catch (SocketException ex)
			{
				returnedMessage = ex.Message;
				bRes = false;
			}

			return bRes;
		}

		#endregion
	
		#endregion
	
		#region Classes

        /// <summary>
        /// Read-only payload of DiagnosticEnded: which check ran, whether it succeeded, and its
        /// message, which may be null or empty.
        /// </summary>
        public class DiagnosticEndedEventArgs : EventArgs
        {

            private Diagnostics _DiagnosticExecuted;
            private Boolean _Success = false;
            private String _ReturnedMessage = null;

            public DiagnosticEndedEventArgs(Diagnostics DiagnosticExecuted, Boolean Success, String ReturnedMessage)
            {
                _DiagnosticExecuted = DiagnosticExecuted;
                _Success = Success;
                _ReturnedMessage = ReturnedMessage;
            }

            public Diagnostics DiagnosticExecuted { get { return _DiagnosticExecuted; } }
            public Boolean Success { get { return _Success; } }
            public String ReturnedMessage { get { return _ReturnedMessage; } }
        }
		
		#endregion 
	}
}
