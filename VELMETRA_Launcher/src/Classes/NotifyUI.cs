using System.ComponentModel;

namespace VELMETRA_Launcher.Classes
{
    /// <summary>
    /// Messages du travail de fond vers l'écran de chargement
    /// </summary>
    public static class NotifyUI
    {
        public static void SendStringNotifyToUI(BackgroundWorker worker, string message)
        {
            // WorkerReportsProgress must be true on the worker, or ReportProgress throws. The
            // percentage is always 0, and only the message is used.
            worker.ReportProgress(0, message);
        }
    }
}
