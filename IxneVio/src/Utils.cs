/*
 * Collects static helpers for an audio transcript tool: version strings padded for comparison,
 * recursive folder copy, multi-pattern file search, e-mail checking, hardware id lists,
 * culture-tolerant number parsing, zip and unzip through SharpZipLib, and audio work done by
 * running ffmpeg or sox and reading their stderr. MergeCorrections ties several of these together:
 * it unzips or copies each input, cuts its HTML into segments at SYNC tags, keeps one segment per
 * start time and writes the merged HTML, zipped with an audio file when one was found. Output
 * names come from getUniqueFilename, so existing files are never overwritten. TestAudioFile must
 * store its result in the static _Retour before waveformGenerateWorker runs, because the worker
 * sets its quality flags on that shared object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using NAudio.Wave;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections;
using System.Xml;


namespace IxneVio
{
    /// <summary>
    /// Everything here is static, and _Retour is the only field written at run time. TestAudioFile
    /// and waveformGenerateWorker share it.
    /// </summary>
    public static class Utils
    {

        /// <summary>
        /// Longueur des identifiants Materiel
        /// </summary>
        const int mn_LongueurCPUID = 10;
        /// <summary>
        /// Both lengths are 10, so the truncated hardware key built in getIdsMateriel is always 20
        /// characters: 10 from the MAC and 10 from the CPU id.
        /// </summary>
        const int mn_LongueurMAC = 10;

        public static string GetVersion(string Version)
        {
            if (Version == null)
                Version = "0.0.0.0";
            string[] versionTable = Version.Split('.');
            return string.Format(@"{0:00000}{1:00000}{2:00000}{3:00000}", Convert.ToInt32(versionTable[0]), Convert.ToInt32(versionTable[1]), Convert.ToInt32(versionTable[2]), Convert.ToInt32(versionTable[3]));
        }

        /// <summary>
        /// Copies the files of Source into Dest and then recurses into each subfolder, creating
        /// destination folders as it goes. Existing destination files are overwritten.
        /// </summary>
        public static void FolderCopy(string Source, string Dest)
        {
            DirectoryInfo dir = new DirectoryInfo(Source);
            DirectoryInfo dirdest = new DirectoryInfo(Dest);

            // On vérifie si la destination existe.
            if (!Directory.Exists(dirdest.FullName))
                Directory.CreateDirectory(dirdest.FullName);

            // On fait la liste des fichiers du répertoire
            FileInfo[] fic = dir.GetFiles();
            // The true flag lets a repeated copy replace files that an earlier run left behind.
            foreach (FileInfo f in fic)
                f.CopyTo(Path.Combine(dirdest.ToString(), f.Name), true);
            DirectoryInfo[] direct = dir.GetDirectories();
            // The recursion mirrors the whole tree; each call creates its own destination folder
            // first.
            foreach (DirectoryInfo d in direct)
                FolderCopy(d.FullName, Path.Combine(dirdest.FullName, d.Name));//Copie dossiers

        }

        /// <summary>
        /// Runs one Directory.GetFiles per '|' piece and joins the results. "*.wav|*.mp3" makes two
        /// searches, and a file that matches both patterns appears twice in the result.
        /// </summary>
        public static string[] GetFiles(string sourceFolder, string filters,
                                SearchOption searchOption)
        {
            return filters.Split('|').SelectMany(filter => Directory.GetFiles(sourceFolder, filter, searchOption)
                              ).ToArray();
        }

        public static bool CheckMailAddress(string MailAddressToCheck)
        {
            if (MailAddressToCheck == null)
                return false;
           try
            {
                System.Net.Mail.MailAddress m = new System.Net.Mail.MailAddress(MailAddressToCheck);

                return m.Address == MailAddressToCheck;
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Retourne la liste des Identifiants materiel dans l'ordre suivant :
        /// combinaisons CPU_MAC, Mac Address, CPU ID, puis MAC et CPU ID tronqués et accolés
        /// </summary>
        /// <returns></returns>
        public static List<string> getIdsMateriel()
        {
            // The list is filled in four passes, in a fixed order. For 2 CPU ids and 3 MACs this
            // gives 6 combined, 3 MAC, 2 CPU and 6 truncated entries, 17 in all. If either list is
            // empty, both cross-product passes add nothing.
            List<string> listval = new List<string>();

            List<string> listCPU = getCPUIds();
            List<string> listMAC = getMACAddresses();


            // Each CPU id is joined to each MAC with '_', CPU first, e.g. "ABC_001122334455".
            foreach (string cpu in listCPU)
                foreach (string mac in listMAC)
                    listval.Add(cpu + "_" + mac);

            // MAC addresses follow in the order the network interfaces were listed.
            foreach (string mac in listMAC)
                listval.Add(mac);

            // Bare CPU ids come after the MACs, in the order WMI returned them.
            foreach (string cpu in listCPU)
                listval.Add(cpu);

            // Builds a fixed-width key from each pair: the last 10 characters of the MAC, then the
            // last 10 of the CPU id.
            foreach (string cpu in listCPU)
            {
                foreach (string mac in listMAC)
                {
                    string TempVal = "";
                    // PadRight only lengthens strings shorter than 10, so the Substring below
                    // always has at least 10 characters to cut from.
                    string Padded = mac.PadRight(mn_LongueurMAC, '0');
                    // Keeps the last 10 characters: "001122334455" gives "1122334455".
                    TempVal = Padded.Substring(Padded.Length - mn_LongueurMAC);

                    // A short CPU id is padded on the right, so "ABC" becomes "ABC0000000". With
                    // the MAC above, the key is "1122334455ABC0000000".
                    Padded = cpu.PadRight(mn_LongueurCPUID, '0');
                    TempVal += Padded.Substring(Padded.Length - mn_LongueurCPUID);
                    listval.Add(TempVal);
                }
            }

            return listval;



        }
        /// <summary>
        /// Recupere les CPU ID
        /// </summary>
        /// <returns></returns>
        public static List<string> getCPUIds()
        {
            List<string> listval = new List<string>();

            // retrieve the CPU Id
            try
            {
                // Queries WMI Win32_Processor and keeps each ProcessorID. Any exception, including
                // a null ProcessorID, ends the loop. Ids added before it stay, and an empty list
                // is returned if nothing was read.
                System.Management.ManagementObjectSearcher moSearcher = new System.Management.ManagementObjectSearcher("Select * from Win32_Processor");
                foreach (System.Management.ManagementObject queryObj in moSearcher.Get())
                    listval.Add(queryObj["ProcessorID"].ToString());
            }
            catch
            {

            }
            return listval;
        }

        public static List<string> getMACAddresses()
        {
            List<string> listval = new List<string>();

            // Keeps only Ethernet variants and Wireless80211 interfaces, whatever their
            // operational status. PhysicalAddress.ToString gives uppercase hex with no separators.
            System.Net.NetworkInformation.NetworkInterface[] nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (System.Net.NetworkInformation.NetworkInterface nic in nics)
            {
                if (nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet || nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet3Megabit ||
                nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.FastEthernetFx ||
                nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.FastEthernetT ||
                nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.GigabitEthernet ||
                nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211)

                    listval.Add(nic.GetPhysicalAddress().ToString());
            }

            return listval;
        }
        /// <summary>
        /// Conversion de float à TimeSpan
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TimeSpan conversionToTimeSpan(float value, bool Round = false)
        {
            // Round rebuilds the TimeSpan from whole days, hours, minutes and seconds, which drops
            // the fraction rather than rounding it: 90.7 gives 00:01:30.
            TimeSpan mTmp = TimeSpan.FromSeconds(value);
            if (Round)
                mTmp = new TimeSpan(mTmp.Days, mTmp.Hours, mTmp.Minutes, mTmp.Seconds);
            return mTmp;
        }
        /// <summary>
        /// Conversion de string à double quelque soit la culture
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static double ConversionStringToDouble(string s)
        {
            // The decimal separator picks the culture. "3.5" is read as en-US, "3,5" as fr-FR, and
            // both give 3.5. "1,234.5" contains a dot, so it is read as en-US and gives 1234.5.
            // Parse failures and null propagate to the caller.
            double d = 0;
            if (s.Contains("."))
                d = double.Parse(s, new CultureInfo("en-US"));
            else
                d = double.Parse(s, new CultureInfo("fr-FR"));

            return d;
        }
        /// <summary>
        /// Conversion de string à float quelque soit la culture
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static float ConversionStringToFloat(string s)
        {
            // Same culture choice as the double version, but any exception, including a null
            // input, is swallowed and 0 is returned. Callers therefore cannot tell "0" apart from
            // unparsable text.
            float f = 0;
            try
            {
                if (s.Contains("."))
                    f = float.Parse(s, new CultureInfo("en-US"));
                else
                    f = float.Parse(s, new CultureInfo("fr-FR"));
            }
            catch { }
            return f;
        }

        /// <summary>
        /// Level 9 is the highest SharpZipLib compression level.
        /// </summary>
        public static void ZipFiles(string sZipName, params string[] lstFilesToZip)
        {
            ZipFiles(sZipName, 9, lstFilesToZip);
        }

        /// <summary>
        /// Each entry is named by file name only, so folder structure is lost. Inputs that do not
        /// exist are skipped without error, and the archive is still written, possibly empty.
        /// </summary>
        public static void ZipFiles(string sZipName, int nLevel, params string[] lstFilesToZip)
        {
            ZipOutputStream oZipOutputStream = new ZipOutputStream(File.Create(sZipName));
            oZipOutputStream.SetLevel(nLevel);

            foreach (string sFilename in lstFilesToZip)
            {
                if (File.Exists(sFilename))
                {
                    FileStream oFileStream = File.OpenRead(sFilename);

                    // Because only the file name is kept, two inputs with the same name in
                    // different folders produce two entries with the same name.
                    ZipEntry oZipEntry = new ZipEntry(Path.GetFileName(sFilename));
                    oZipOutputStream.PutNextEntry(oZipEntry);

                    byte[] bData = new byte[4096];

                    int iSize = 0;

                    // Copies the file in 4096-byte blocks until Read returns 0 at end of file.
                    iSize = oFileStream.Read(bData, 0, bData.Length);
                    while (iSize > 0)
                    {
                        oZipOutputStream.Write(bData, 0, iSize);
                        iSize = oFileStream.Read(bData, 0, bData.Length);
                    }
                    oFileStream.Close();
                }
            }

            // Finish/Close arachive
            oZipOutputStream.Finish();
            // Finish, called just before, writes the zip central directory. Close then releases
            // the underlying file.
            oZipOutputStream.Close();
            oZipOutputStream.Dispose();
            oZipOutputStream = null;
        }

        /// <summary>
        /// Extracts every file entry into a fresh subfolder ExtractZip_N of DirExtraction and
        /// returns that subfolder's path. Entry folders are flattened, so entries with the same
        /// file name overwrite one another.
        /// </summary>
        public static string Unzip(string ZIPFilepath, string DirExtraction)
        {
            ZipInputStream unzipperStream;
            ZipEntry theEntry = null;
            FileStream streamWriter;
            string path = "";
            string filename;
            int iExtract = 0;
            if(!Directory.Exists(DirExtraction))
                Directory.CreateDirectory(DirExtraction);
            unzipperStream = new ZipInputStream(File.OpenRead(ZIPFilepath));
            // Takes the first N with no existing folder: if ExtractZip_0 and ExtractZip_1 exist,
            // ExtractZip_2 is used.
            path = Path.Combine(DirExtraction, "ExtractZip_" + iExtract.ToString());
            while(Directory.Exists(path))
                {
                    iExtract++;
                     path = Path.Combine(DirExtraction, "ExtractZip_" + iExtract.ToString());
                }
                Directory.CreateDirectory(path);
                while ((theEntry = unzipperStream.GetNextEntry()) != null)
                {
                    // GetFileName drops any folder part. A folder entry such as "docs/" gives ""
                    // and is skipped below, and '?' becomes '_'.
                    filename = Path.GetFileName(theEntry.Name).Replace("?", "_");

                    // create file 
                    if (filename != "")
                    {
                        streamWriter = File.Create(Path.Combine(path, filename));

                        int size;
                        byte[] data = new byte[2048];

                        while (true)
                        {
                            // After GetNextEntry, reading the ZipInputStream returns only the
                            // current entry's data, and Read returns 0 at its end.
                            size = unzipperStream.Read(data, 0, data.Length);

                            if (size > 0)
                            { streamWriter.Write(data, 0, size); }
                            else
                            { break; }
                        }

                        streamWriter.Close();
                    }
                }
                unzipperStream.Close();
            
            return path;
        }

        /// <summary>
        /// Extracts straight into DirExtraction with no numbered subfolder. Each file name gets
        /// mycpt as a prefix, so archives from separate calls do not collide: mycpt 3 and entry
        /// "a/b.html" give "3b.html". liste receives one full path per entry, in archive order.
        /// </summary>
        public static string Unzip(string ZIPFilepath, string DirExtraction, int mycpt, out ArrayList liste)
        {
            liste = new ArrayList();
            ZipInputStream unzipperStream;
            ZipEntry theEntry = null;
            FileStream streamWriter;
            string path = "";
                if (!Directory.Exists(DirExtraction))
                    Directory.CreateDirectory(DirExtraction);
                unzipperStream = new ZipInputStream(File.OpenRead(ZIPFilepath));
                path = DirExtraction;
                // Directory.CreateDirectory does nothing when the folder already exists, which it
                // always does after the check above.
                Directory.CreateDirectory(path);

                while ((theEntry = unzipperStream.GetNextEntry()) != null)
                {
                  string filename = mycpt.ToString() + Path.GetFileName(theEntry.Name).Replace("?", "_");
                  liste.Add(Path.Combine(path, filename));

                    // create file 
                    if (filename != "")
                    {
                        streamWriter = File.Create(Path.Combine(path, filename));

                        int size;
                        byte[] data = new byte[2048];

                        while (true)
                        {
                            size = unzipperStream.Read(data, 0, data.Length);

                            if (size > 0)
                            { streamWriter.Write(data, 0, size); }
                            else
                            { break; }
                        }

                        streamWriter.Close();
                    }
                }
                unzipperStream.Close();
            
            return path;
        }

        /// <summary>
        /// One time slice of a transcript: start and end in seconds, the raw HTML between two SYNC
        /// tags, and the number of words scored as corrected. mySegsComparer uses the count to
        /// choose between slices from different files that share a start.
        /// </summary>
        public class Seg
        {
            public float start;
            public float end;
            public string texte;
            public int nbCorrectedWords;

            public Seg(float start, float end, string texte)
            {
                this.start = start;
                this.end = end;
                this.texte = texte;
                this.nbCorrectedWords = 0;

            }
        }

        /// <summary>
        /// Holds a numeric type and a message. MergeCorrections uses type 1 for progress and 10 for
        /// per-SYNC detail.
        /// </summary>
        public class Log
        {
            public int type;
            public string texte;

            public Log(int type, string texte)
            {
                this.type = type;
                this.texte = texte;
            }
        }

        /// <summary>
        /// Orders segments by ascending start. For equal starts, the one with more corrected words
        /// comes first: A(start 5, 3 words) against B(start 5, 7 words) gives 7 − 3 = 4, so B sorts
        /// before A. Starts are compared with exact float equality.
        /// </summary>
        public class mySegsComparer : IComparer<Utils.Seg>
        {
            public int Compare(Utils.Seg x, Utils.Seg y)
            {
                int i = 0;
                if (x.start == y.start)
                    i = y.nbCorrectedWords - x.nbCorrectedWords;
                else
                    i = x.start.CompareTo(y.start);
                return i;
            }
        }

        /// <summary>
        /// Appends one line, "dd/MM/yyyy HH:mm:ss - Method =&gt; Message", to trace.log in the
        /// current working directory. Any I/O failure is ignored, so tracing never interrupts the
        /// caller.
        /// </summary>
        public static void Trace(string MethodName, string Message)
        {
            try
            {
                StreamWriter sw = new StreamWriter(Path.Combine(Environment.CurrentDirectory, "trace.log"), true);
                sw.WriteLine(String.Format("{0} - ", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")) + MethodName + " => " + Message);
                sw.Close();
            }
            catch { }
        }

        public static void LogDebug(string Message)
        {
            Trace("Debug", Message);
        }

        /// <summary>
        /// Writes to the Windows Application event log under a fixed source name and registers the
        /// source on first use. Registering and checking sources need administrative rights, and
        /// when those are missing the calls throw to the caller.
        /// </summary>
        public static void writeLog(string s)
        {
            string m_source = "VELMETRA";
            string m_log = "Application";
            if (!EventLog.SourceExists(m_source))
                EventLog.CreateEventSource(m_source, m_log);
            EventLog.WriteEntry(m_source, s);
        }

        /// <summary>
        /// Runs the conversion and discards the error flag, the ffmpeg log and the returned
        /// FormatAudio.
        /// </summary>
        public static void ConvertAudioFile(string FileToConvert, string OutputFilename, AudiofileTypes AudiofileType)
        {
            bool isError;
            StringBuilder SBLog;
            ConvertAudioFile(FileToConvert, OutputFilename, AudiofileType, out isError, out SBLog);

        }

        public enum AudiofileTypes
        {
            wav,
            mp3
        };

        /// <summary>
        /// Converteur audio d'un format source au format wav ou mp3
        /// Fichier wav converti en mono, 16 bits, 16kHz
        /// </summary>
        /// <param name="FileToConvert">Fichier à convertir</param>
        /// <param name="OutputFilename">ficher de sortie (avec chemin complet)</param>
        public static FormatAudio ConvertAudioFile(string FileToConvert, string OutputFilename, AudiofileTypes AudiofileType, out bool isError, out StringBuilder SBLog)
        {
            // For wav, ffmpeg writes 16-bit little-endian PCM at 16000 Hz in one channel. For mp3,
            // no codec options are passed, so ffmpeg picks the format from the output extension.
            // The throw is reached only by an enum value outside wav and mp3.
            if (AudiofileType == AudiofileTypes.wav)
                return ExecuteCommandSyncWithInfos("ffmpeg", "-i \"" + FileToConvert + "\" -acodec pcm_s16le -ar 16000 -ac 1 \"" + OutputFilename + "\"", out isError, out SBLog, true);
            else if (AudiofileType == AudiofileTypes.mp3)
                return ExecuteCommandSyncWithInfos("ffmpeg", "-i \"" + FileToConvert + "\" \"" + OutputFilename + "\"", out isError, out SBLog, false);
            else
                throw new Exception("Format de conversion non géré par l'application");

        }

        /// <summary>
        /// Permet de tester un fichier audio
        /// </summary>
        /// <param name="FileFullName">Fichier audio à tester</param>
        /// <param name="isError">Une erreur est survenue</param>
        /// <param name="SBLog">Retourne l'ensemble des logs du tests</param>
        /// <returns></returns>
        public static FormatAudio TestAudioFile(string FileFullName, out bool isError, out StringBuilder SBLog)
        {
            // On converti le fichier en Wav 16kh pour le tester
            string OutputFileName = getUniqueFilename(Path.GetTempPath(), "temp", ".wav");

            // Converts at most the first ten minutes (-t 00:10:00) to a temporary 16 kHz mono WAV.
            // The result goes into the static _Retour before the waveform step below, which sets
            // its bSature, bFaible and bBruit flags.
            _Retour = ExecuteCommandSyncWithInfos("ffmpeg", "-i \"" + FileFullName + "\" -acodec pcm_s16le -ar 16000 -ac 1 -ss 00:00:00 -t 00:10:00 \"" + OutputFileName + "\"", out isError, out SBLog, true);
            // Opening the output with WaveFileReader throws when ffmpeg did not produce a readable
            // WAV, so the failure surfaces before the analysis starts.
            new WaveFileReader(OutputFileName).Dispose();
            waveformGenerateWorker(OutputFileName);
            File.Delete(OutputFileName);
            return _Retour;
        }
        /// <summary>
        /// Scans the WAV in 20 ms windows and turns the largest sample levels into quality flags on
        /// _Retour. WaveChannel32 presents the audio as 32-bit float stereo. At 16 kHz mono that is
        /// 128000 bytes per second, so bufferLength = 20/TotalMs × Length works out to 2560 bytes.
        /// </summary>
        private static void waveformGenerateWorker(string path)
        {
            SampleAggregator max;
            WaveChannel32 audioFileReader = new WaveChannel32(new WaveFileReader(path));
            int bufferLength = (int)((20 / audioFileReader.TotalTime.TotalMilliseconds) * audioFileReader.Length);
            byte[] readBuffer = new byte[bufferLength];
            max = new SampleAggregator(bufferLength);
            // WaveChannel32 raises Sample for each sample pair during Read, so the aggregator sees
            // exactly the samples of the current buffer.
            audioFileReader.Sample += max.Add;


            List<float> listePeak = new List<float>();
            float PeakMaxValue = float.MinValue;
            float PeakMinValue = float.MaxValue;

            // Each pass reads one window and then seeks one more window ahead, so only every other
            // 20 ms window is measured.
            while (audioFileReader.CanRead && (audioFileReader.Position < audioFileReader.Length))
            {
                max.Clear();
                audioFileReader.Read(readBuffer, 0, readBuffer.Length);
                audioFileReader.Seek(readBuffer.Length, SeekOrigin.Current);

                // Levels are multiplied by 1000, and the thresholds 100, 200 and 300 below are in
                // these units. Both channels go into listePeak, but the maximum and minimum are
                // tracked on the right channel only.
                listePeak.Add(max.LeftMaxVolume * 1000);
                listePeak.Add(max.RightMaxVolume * 1000);
                if ((max.RightMaxVolume * 1000) > PeakMaxValue)
                    PeakMaxValue = max.RightMaxVolume * 1000;
                if ((max.RightMaxVolume * 1000) < PeakMinValue)
                    PeakMinValue = max.RightMaxVolume * 1000;

            }

            int compteur = 0;
            int compteurTotal = 0;
            int compteur_low = 0;
            foreach (float peak in listePeak)
            {

                // A peak counts as near the maximum when it is within 200 of it: with a maximum of
                // 800, a peak of 650 counts. It counts as low when it is at or below a tenth of
                // the maximum: with 800, a peak of 50 counts, since 50 − 80 ≤ 0.
                if ((peak + 200) >= PeakMaxValue)
                    compteur += 1;
                if (peak - (PeakMaxValue / 10) <= 0)
                    compteur_low += 1;
                compteurTotal += 1;

            }
            audioFileReader.Dispose();
            // Saturated means a maximum above 300 with more than 20% of peaks near it. Weak means
            // a maximum below 100. Noisy means a maximum above 100 with more than 20% of peaks
            // low. Each flag is set only when _Retour exists.
            if (PeakMaxValue > 300 && (((float)compteur / compteurTotal) > 0.2) && _Retour != null)
                _Retour.bSature = true;
            if (PeakMaxValue < 100 && _Retour != null)
                _Retour.bFaible = true;
            if (PeakMaxValue > 100 && (((float)compteur_low / compteurTotal) > 0.2) && _Retour != null)
                _Retour.bBruit = true;

        }

        /// <summary>
        /// Set by TestAudioFile and flagged by waveformGenerateWorker. Concurrent calls to
        /// TestAudioFile share this one field.
        /// </summary>
        private static FormatAudio _Retour;
        /// <summary>
        /// Merges corrected HTML transcripts of the same recording. Each input is cut into Segs at
        /// its SYNC tags, all Segs are sorted by start, and for each start the one with the most
        /// score-2 words is kept. The kept texts are written to one HTML body, zipped with an audio
        /// file when one came out of an input zip.
        /// </summary>
        public static void MergeCorrections(List<FileInfo> FilesList, string OutputFolder, string OutputFileName="VelmetraOut")
        {
            string wavfile = "";
            string htmlfile = "";
            // Extracted names are matched against these extensions with EndsWith, so case matters
            // and the last match wins.
            string[] audiofiles = { ".wav", ".mp3", ".wma", ".ogg", ".avi", ".mpg", ".mp4", ".au", ".ac3", ".asf", ".aac" };
            // Used as the name prefix passed to Unzip, so files from different archives do not
            // overwrite one another in tempExtract.
            int cptrfichier=0;
            // Numbers the inputs from 1 and is inserted into every speaker id, keeping speakers
            // from different files apart.
            int numFichier = 1;

            List<Seg> mesSegments = new List<Seg>();

            foreach (FileInfo fileToExtract in FilesList)
            {
                new Log(1, "Fichier = " + fileToExtract.FullName);
                string htmlfilepath = fileToExtract.FullName;
                // The same tempExtract folder under the current directory is used for every input
                // and is not emptied first.
                string pathExtract = Path.Combine(Environment.CurrentDirectory, "tempExtract");
                Directory.CreateDirectory(pathExtract);

                if (fileToExtract.Extension.ToLower().Equals(".zip"))
                {
                    try
                    {
                        new Log(1, "Décompression " + fileToExtract.FullName + " ...");
                        ArrayList liste;
                        // After extraction, htmlfilepath becomes the extracted .html file (the
                        // last one, if the archive holds several). wavfile keeps the last audio
                        // file found across all archives.
                        Utils.Unzip(htmlfilepath, pathExtract, cptrfichier, out liste);
                        cptrfichier++;
                        foreach (string fName in liste)
                        {
                            if (fName.EndsWith(".html"))
                                htmlfilepath = fName;
                            else
                                foreach (string extension in audiofiles)
                                    if (fName.EndsWith(extension))
                                        wavfile = fName;
                        }
                    }
                    catch (Exception)
                    {
                        
                        throw;
                    }

                   
                }
                else
                {
                    //unique file in pathextract (different name)
                    try
                    {
                        // Non-zip inputs are copied into tempExtract, but parsing below still
                        // reads the original path.
                        File.Copy(htmlfilepath, Path.Combine(pathExtract, fileToExtract.Name), true);
                    }
                    catch (Exception)
                    {
                        // A failed copy returns from the whole method: nothing is written,
                        // including for inputs already parsed.
                        return;
                    }

                }
      

                #region Récupération des segments

                new Log(1, "Récupération segments de " + fileToExtract.FullName + "  ...");
                // Transcripts are read as ISO-8859-1, and the merged file is written with the same
                // encoding.
                StreamReader re = new StreamReader(htmlfilepath, System.Text.Encoding.GetEncoding("ISO-8859-1"));
                string strBody = re.ReadToEnd();
                re.Close();

                object[] result = { strBody };
                // mshtml parses the text so that elements can be walked in document order. Segment
                // text is still cut from the raw strBody, not rebuilt from the DOM.
                mshtml.IHTMLDocument2 HtmlDoc = (mshtml.IHTMLDocument2)new mshtml.HTMLDocument();
                HtmlDoc.write(result);
                int compteur = 0;
                float min = float.MaxValue;
                float max = 0;
                string bufferstart = "";
                float bufferlength = 0;
                List<mshtml.IHTMLElement> listeSync = new List<mshtml.IHTMLElement>();
                mshtml.IHTMLElement firstInput = null;
                // mshtml reports tagName in uppercase, which is what the case labels expect.
                foreach (mshtml.IHTMLElement oElement in HtmlDoc.all)
                {
                    switch (oElement.tagName)
                    {
                        // Each SYNC closes the segment that began at the previous SYNC. The first
                        // SYNC only opens one.
                        case "SYNC":
                            bufferstart = oElement.getAttribute("startTime", 0).ToString();
                            new Log(10, bufferstart + "  ...");
                            if (listeSync.Count > 0)
                            {
                                string previousHtml = listeSync[listeSync.Count - 1].outerHTML;
                                string previousStart = listeSync[listeSync.Count - 1].getAttribute("startTime", 0).ToString();
                                string currentHtml = oElement.outerHTML;
                                // The segment runs from the first occurrence of the previous
                                // SYNC's markup up to the last occurrence of the current SYNC's
                                // markup. If the outerHTML text does not appear verbatim in
                                // strBody, IndexOf returns −1 and Substring throws.
                                int indexDebut = strBody.IndexOf(previousHtml);
                                int indexFin = strBody.LastIndexOf(currentHtml);
                                string texteSeg = strBody.Substring(indexDebut, indexFin - indexDebut);
                                // The first INPUT element is put before the first segment only,
                                // since it would otherwise be lost with the text before the first
                                // SYNC.
                                if (firstInput != null && listeSync.Count == 1)
                                    texteSeg = firstInput.outerHTML + texteSeg;
                                // Adds the file number after the S of each speaker id: in file 2,
                                // locuteur="S1" becomes locuteur="S21".
                                texteSeg = Regex.Replace(texteSeg, "locuteur=\"S([^\"]+)\"", "locuteur=\"S" + numFichier.ToString() + "$1\"", RegexOptions.IgnoreCase);
                                // A segment starts at the previous SYNC's startTime and ends at
                                // the current one, both parsed with ConversionStringToFloat, which
                                // gives 0 for bad text.
                                Seg seg = new Seg(ConversionStringToFloat(previousStart), ConversionStringToFloat(bufferstart), texteSeg);
                                mesSegments.Add(seg);
                                // compteur holds the score-2 anchors seen since the previous SYNC,
                                // which are the words inside this segment. It is then reset for
                                // the next one.
                                seg.nbCorrectedWords = compteur;
                                compteur = 0;
                            }
                            listeSync.Add(oElement);
                            break;
                        // INPUT may carry startTime, and only then is it used for the time range.
                        // Only the first INPUT of the file is kept.
                        case "INPUT":
                            if (oElement.getAttribute("startTime", 0) != null)
                                bufferstart = oElement.getAttribute("startTime", 0).ToString();
                            if (firstInput == null)
                                firstInput = oElement;
                            break;
                        // Anchors are words: timeStart and length widen the time range, and a
                        // score of exactly 2 counts the word as corrected.
                        case "A":
                            bufferstart = oElement.getAttribute("timeStart", 0).ToString();
                            bufferlength = ConversionStringToFloat(oElement.getAttribute("length", 0).ToString());
                            string score = oElement.getAttribute("score", 0).ToString();
                            if (ConversionStringToFloat(score) == 2)
                                compteur++;
                            break;
                        default:
                            break;
                    }

                    // Any element that set bufferstart widens [min, max]. max, the latest start
                    // plus length, becomes the end of the last segment. Resetting both buffers
                    // keeps one element's values from leaking into the next.
                    if (!bufferstart.Equals(""))
                    {
                        Single start = ConversionStringToFloat(bufferstart);
                        if (start < min)
                            min = start;

                        Single end = start + bufferlength;
                        if (end > max)
                            max = end;

                        bufferstart = "";
                        bufferlength = 0;
                    }
                }

                // The last SYNC has no closing SYNC, so its segment runs up to the last "</body>"
                // in the raw text and ends at max.
                if (listeSync.Count > 0)
                {
                    string lastHtml = listeSync[listeSync.Count - 1].outerHTML;
                    string lastStart = listeSync[listeSync.Count - 1].getAttribute("startTime", 0).ToString();
                    string endTag = "</body>";
                    int indexDebut = strBody.IndexOf(lastHtml);
                    int indexFin = strBody.LastIndexOf(endTag);
                    string texteSeg = strBody.Substring(indexDebut, indexFin - indexDebut);
                    if (firstInput != null && listeSync.Count == 1)
                        texteSeg = firstInput.outerHTML + texteSeg;
                    texteSeg = Regex.Replace(texteSeg, "locuteur=\"S([^\"]+)\"", "locuteur=\"S" + numFichier.ToString() + "$1\"", RegexOptions.IgnoreCase);
                    Seg lastSeg = new Seg(ConversionStringToFloat(lastStart), max, texteSeg);
                    mesSegments.Add(lastSeg);
                    lastSeg.nbCorrectedWords = compteur;
                }
                // Counted even for files with no SYNC, so speaker numbers follow the input order.
                numFichier++;
                #endregion
            }

            new Log(1, "Tri de l'ensemble des segments  ...");
            mySegsComparer icomp = new mySegsComparer();
            // After sorting, Segs with equal start sit together, and the one with the most
            // corrected words comes first in each group.
            mesSegments.Sort(icomp);

            StringBuilder SB = new StringBuilder();
            Seg previousSeg = null;
            List<Seg> equalSeg = new List<Seg>();
            // Walks the sorted list in groups of equal start. When the start changes, it emits the
            // first Seg of the group just finished. Example: file 1 at start 0 with 2 words and
            // file 2 at start 0 with 5 words; file 2's text is chosen.
            foreach (Seg s in mesSegments)
            {
                if (previousSeg != null && previousSeg.start != s.start)
                {
                    equalSeg.Sort(icomp);
                    Seg bestseg = equalSeg[0];
                    SB.Append(bestseg.texte);
                    equalSeg.Clear();
                }
                previousSeg = s;
                equalSeg.Add(previousSeg);
            }

            // The last group is never followed by a change of start, so it is emitted here.
            if (equalSeg.Count > 0)
            {
                equalSeg.Sort(icomp);
                {
                    SB.Append(equalSeg[0].texte);
                }
            }

            // Body final !!!

            if (OutputFileName == null || OutputFileName.Trim().Length == 0)
                OutputFileName = "VelmetraOut";

            try
            {
                // getUniqueFilename can throw for a name containing braces, since it is used as a
                // format string, or for invalid path characters. The fallback then uses the fixed
                // default name.
                htmlfile = getUniqueFilename(OutputFolder, OutputFileName, ".html");
            }
            catch
            {
                htmlfile = getUniqueFilename(OutputFolder, "VelmetraOut", ".html");
            }
            new Log(1, "Création nouveau fichier HTML :" + htmlfile);
            // Only the chosen segment texts are written, inside a single styled body tag. Anything
            // in the source files outside the SYNC ranges is left out.
            string strTotalBody = "<body style='font-family:Arial;font-size:10pt;'>" + SB.ToString() + "</body>";
            Encoding ANSI = Encoding.GetEncoding("ISO-8859-1");

            StreamWriter w = new StreamWriter(htmlfile, false, ANSI);
            w.Write(strTotalBody);
            w.Close();
            w.Dispose();

            // The zip is made only when some input archive held an audio file. It contains the
            // merged HTML and that one audio file, under the same unique-name rule.
            if (wavfile != "")
            {
                string outputfilezip;
                try
                {
                    outputfilezip = getUniqueFilename(OutputFolder, OutputFileName, ".zip");
                }
                catch
                {
                    outputfilezip = getUniqueFilename(OutputFolder, "VelmetraOut", ".zip");
                }
                new Log(1, "Compression du fichier html avec audio (" + wavfile + ")");
                Utils.ZipFiles(outputfilezip, 9, new string[] { htmlfile, wavfile });
                new Log(1, "Terminé ! Vous pouvez importer le fichier : " + htmlfile + " dans Velmetra");
            }
            else
                new Log(1, "Processus terminé, pas de fichier zip créé car pas de fichier audio trouvé...");

        }

        /// <summary>
        /// Permet d'extraire une section d'un fichier audio
        /// </summary>
        /// <param name="FileFullName">Fichier à découper</param>
        /// <param name="BeginExtract">début de l'extraction (secondes)</param>
        /// <param name="Length">durée de l'extraction (secondes)</param>
        /// <param name="OutputFolder">dossier de sortie</param>
        /// <param name="OutputFileName">nom du fichier de sortie</param>
        public static void CutFile(string FileFullName, long BeginExtract, long Length,string OutputFolder, string OutputFileName="VelmetraOut")
        {
            // Cuts Length seconds starting at BeginExtract with ffmpeg, keeping the input's
            // extension. BeginExtract 30 and Length 15 give "-ss 30 -t 15 -i …". Placing -ss
            // before -i makes ffmpeg seek in the input.
            Process process =new Process();
            try
            {
                FileInfo fileinfo = new FileInfo(FileFullName);
                if (OutputFileName == null || OutputFileName.Trim().Length == 0)
                    OutputFileName = "VelmetraOut";

                string output;
                string outputoriginaltype;
                try
                {
                    // The output name follows the rule in getUniqueFilename. If the given name
                    // makes it throw, the fixed default name is used instead.
                    outputoriginaltype = getUniqueFilename(OutputFolder, OutputFileName, fileinfo.Extension);
                }
                catch
                {
                    outputoriginaltype = getUniqueFilename(OutputFolder, "VelmetraOut", fileinfo.Extension);
                }


                output = "-ss " + BeginExtract + " -t " + Length + " -i \"" + FileFullName + "\" \"" + outputoriginaltype + "\"";

                ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("ffmpeg", output);
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                startInfo.UseShellExecute = false;

                startInfo.CreateNoWindow = true;
                process.StartInfo = startInfo;
                process.Start();
                // Reading stderr to its end keeps ffmpeg from stalling on a full pipe. The method
                // returns once ffmpeg closes that stream.
                while (!process.StandardError.EndOfStream)
                {
                    process.StandardError.ReadLine();
                }
              
            }
            catch
            {
                throw;
            }
            finally
            {
                process.Dispose();
                process = null;
            }

        }

        /// <summary>
        /// Joins two or more audio files, in list order, into one 16 kHz mono WAV with sox. A list
        /// with fewer than two files throws before any work is done.
        /// </summary>
        public static void ConcatenateFiles(List<FileInfo> FilesList,string OutputFolder, string OutputFileName="VelmetraOut")
        {
            if (FilesList.Count > 1)
            {
                try
                {
                StringBuilder sbTemp = new StringBuilder();
                foreach (FileInfo f in FilesList)
                {
                    string compfileftp = f.FullName;
                    // On converti avant concaténation, on supprimera après

                        Utils.ConvertAudioFile(f.FullName, f.FullName + ".wav", Utils.AudiofileTypes.wav);

                        compfileftp = compfileftp + ".wav";

                    sbTemp.Append("\"" + compfileftp + "\" ");
                }

                Process process = new Process();
                try
                {
                    if (OutputFileName == null || OutputFileName.Trim().Length == 0)
                        OutputFileName = "VelmetraOut";
                    string outputfile;
                    try
                    {
                        outputfile = getUniqueFilename(OutputFolder, OutputFileName, ".wav");
                    }
                    catch
                    {
                        outputfile = getUniqueFilename(OutputFolder, "VelmetraOut", ".wav");
                    }

                    // sox treats every path but the last as an input and concatenates them:
                    // "\"a.mp3.wav\" \"b.mp3.wav\" \"out.wav\"".
                    string output = sbTemp.ToString() + "\"" + outputfile + "\"";
                    ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("sox", output);
                    startInfo.RedirectStandardOutput = true;
                    startInfo.RedirectStandardError = true;
                    startInfo.UseShellExecute = false;
                    startInfo.CreateNoWindow = true;
                    process.StartInfo = startInfo;
                    process.Start();

                    StringBuilder sbErreurs = new StringBuilder();
                    while (!process.StandardError.EndOfStream)
                    {
                        string line = process.StandardError.ReadLine();
                        sbErreurs.AppendLine(line);
                    }
                    // stderr is drained before WaitForExit so that sox cannot block on a full
                    // pipe. A non-zero exit code throws with the collected stderr as the message.
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        throw new Exception(sbErreurs.ToString().Trim());
                }
                finally
                {
                    process.Dispose();
                    process = null;

                    // Runs whether sox succeeded or not, deleting every intermediate .wav made
                    // above.
                    if (FilesList != null)
                        foreach (FileInfo fi in FilesList)
                            if (File.Exists(fi.FullName + ".wav"))
                                File.Delete(fi.FullName + ".wav");
                }
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                throw new Exception("Vous devez sélectionner au moins 2 fichiers à concaténer");
            }

        }

        #region Méthodes pratiques

        /// <summary>
        /// Permet de récupérer le nom de fichier valide :
        /// Si BeginFileName existe, vas incrémenter la valeur
        /// </summary>
        /// <param name="directory">Chemin absolu</param>
        /// <param name="BeginFileName">nom du fichier premier</param>
        /// <param name="Extension">extension du fichier (avec le .)</param>
        /// <returns></returns>
        private static string getUniqueFilename(string Directory, string BeginFileName, string Extension)
        {
            // Tries the plain name first, then inserts 0, 1, 2… before the extension until a free
            // name is found. If "out.html" and "out0.html" both exist, the result is "out1.html".
            // Braces in BeginFileName break the format string and throw FormatException, which
            // callers catch.
            string filename = Path.Combine(Directory, BeginFileName + "{0}" + Extension);
            if (File.Exists(string.Format(filename, "")))
            {
                int i;
                for (i = 0; File.Exists(string.Format(filename, i)); i++) ;
                filename = String.Format(filename, i);
            }
            else
                filename = string.Format(filename, "");
            return filename;
        }

        /// <summary>
        /// Execute une ligne de commande dans le dossier courant
        /// retourne les informations du fichier audio entrant si il s'agit d'un fichier audio
        /// </summary>
        /// <param name="command">cmd executée</param>
        /// <param name="parameters">argument de la commande</param>
        /// <param name="isError">une erreur est survenue ?</param>
        /// <returns>renvoi les informations du fichier source (dont la durée) si il le peut</returns>
        private static FormatAudio ExecuteCommandSyncWithInfos(string command, string parameters, out bool isError, out StringBuilder SBLog, bool bFileConvertion)
        {
            // Runs the command, reads stderr line by line into SBLog, and fills a FormatAudio from
            // ffmpeg's text. bmp4 stays true until the first "Output" line, so only the input's
            // Input, metadata and Audio lines are parsed, never the output stream's.
            bool bmp4 = true;
            isError = false;
            TimeSpan duration = new TimeSpan(0, 0, 0);
            SBLog = new StringBuilder();
            string inputfilename = "";
            string Titre = "";
            string codec = "";
            int frequence = 0;
            int channel = 0;
            string echSize = "";
            int bitrateK = 0;
            using (Process process = new System.Diagnostics.Process())
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(command, parameters);
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                startInfo.UseShellExecute = false;

                startInfo.CreateNoWindow = true;
                process.StartInfo = startInfo;
                process.Start();
                while (!process.StandardError.EndOfStream)
                {
                    string line = process.StandardError.ReadLine();
                    SBLog.AppendLine(line);

                    // "Duration: 00:03:25.48," gives 0 h, 3 min and 25.48 s. The seconds are
                    // truncated to 25 by the int cast. A duration of "N/A" does not match, and the
                    // value stays zero.
                    string pattern = "Duration: ([0-9]+):([0-9]+):([^,]+),";
                    Match match = Regex.Match(line, pattern);

                    if (match.Success)
                    {
                        string heureS = match.Groups[1].Value;
                        string minuteS = match.Groups[2].Value;
                        string secondS = match.Groups[3].Value;
                        duration = new TimeSpan((int)ConversionStringToFloat(heureS), (int)ConversionStringToFloat(minuteS), (int)ConversionStringToFloat(secondS));

                    }

                    pattern = "Duration: ([0-9]+):([0-9]+):([^,]+),";
                    if (line.StartsWith("Output"))
                    {
                        pattern = @"Output([^,]+),(.+)";
                        match = Regex.Match(line, pattern);
                        if (match.Success)
                        {
                            inputfilename = match.Groups[2].Value;
                            bmp4 = false;
                        }
                    }

                    if (bmp4)
                    {
                        // The rest of the line after the first comma is kept: "Input #0, mp3, from
                        // 'x.mp3':" gives " mp3, from 'x.mp3':".
                        pattern = @"Input([^,]+),(.+)";
                        match = Regex.Match(line, pattern);
                        if (match.Success)
                        {
                            inputfilename = match.Groups[2].Value;
                        }

                        pattern = @"Software([^:]+):(.+)";
                        match = Regex.Match(line, pattern);
                        if (match.Success)
                        {
                            // The Software, album and title values are joined with no separator,
                            // in the order their lines appear.
                            Titre += match.Groups[2].Value;
                        }

                        pattern = @"album([^:]+):(.+)";
                        match = Regex.Match(line, pattern);
                        if (match.Success)
                        {
                            Titre += match.Groups[2].Value;
                        }

                        pattern = @"title([^:]+):(.+)";
                        match = Regex.Match(line, pattern);
                        if (match.Success)
                        {
                            Titre += match.Groups[2].Value;
                        }

                        // "Audio: mp3 (mp3float), 44100 Hz, stereo, fltp, 128 kb/s" gives codec
                        // "mp3" (text before the first space), frequency 44100, 2 channels, sample
                        // format "fltp" and bitrate 128. A channel layout other than these four
                        // strings leaves channel at 0.
                        pattern = @"Audio: ([^,]+), ([^ ]+) Hz, ([^,]+), ([^,]+), ([^ ]+)";
                        match = Regex.Match(line, pattern);
                        if (match.Success)
                        {
                            codec = match.Groups[1].Value;
                            pattern = @"([^ ]+) ";
                            Match match2 = Regex.Match(codec, pattern);
                            if (match2.Success)
                            {
                                codec = match2.Groups[1].Value;
                            }
                            frequence = (int)ConversionStringToFloat(match.Groups[2].Value);
                            string channels = match.Groups[3].Value;
                            if (channels.Equals("stereo"))
                                channel = 2;
                            else if (channels.Equals("mono"))
                                channel = 1;
                            else if (channels.Equals("1 channels"))
                                channel = 1;
                            else if (channels.Equals("2 channels"))
                                channel = 2;
                            echSize = match.Groups[4].Value;
                            bitrateK = (int)ConversionStringToFloat(match.Groups[5].Value);

                        }
                    }

                }
                process.WaitForExit();
                // Errors are reported only through the exit code. Exceptions such as a missing
                // executable propagate to the caller.
                isError = process.ExitCode != 0;
            }
            return new FormatAudio(Titre, codec, frequence, channel, echSize, bitrateK, inputfilename, duration);
        }

        /// <summary>
        /// Same stderr loop, but it keeps only the duration. Any exception, such as an executable
        /// that cannot start, sets isError and returns a zero duration.
        /// </summary>
        private static TimeSpan ExecuteCommandSync(string command, string parameters, out bool isError, out StringBuilder SBLog)
        {
            isError = false;
            TimeSpan duration = new TimeSpan(0, 0, 0);
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            SBLog = new StringBuilder();
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(command, parameters);
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                startInfo.UseShellExecute = false;

                startInfo.CreateNoWindow = true;
                process.StartInfo = startInfo;
                process.Start();
                while (!process.StandardError.EndOfStream)
                {
                    string line = process.StandardError.ReadLine();
                    SBLog.AppendLine(line);

                    string pattern = "Duration: ([0-9]+):([0-9]+):([^,]+),";
                    Match match = Regex.Match(line, pattern);

                    if (match.Success)
                    {
                        string h = match.Groups[1].Value;
                        string m = match.Groups[2].Value;
                        string s = match.Groups[3].Value;
                        duration = new TimeSpan((int)ConversionStringToFloat(h), (int)ConversionStringToFloat(m), (int)ConversionStringToFloat(s));

                    }
                }
                process.WaitForExit();
                isError = process.ExitCode != 0;
            }
            catch (Exception)
            {
                isError = true;
            }
            finally
            {
                process.Dispose();
                process = null;

            }

            return duration;
        }

        /// <summary>
        /// Méthode permettant de convnertir un fichier en nom valide par rapport au système
        /// (utile pour les fichiers sources des chansons à cause des guillemets par exemple)
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string FilenameConvert(string filename)
        {
            // Replaces each character other than a word character, '.' or '-' with '_'. .NET's \w
            // includes accented letters, so "l'été 2.mp3" becomes "l_été_2.mp3".
            if (filename == null)
                return null;

            // Remplace tout ce qui n'est pas valide pour un nom de fichier par _
            return Regex.Replace(filename, @"[^\w\.-]", "_");
        }

        /// <summary>
        /// Permet de récupérer une valeur dans le fichier dbconfig.xml des en cours
        /// </summary>
        /// <param name="Key">nom du noeud Xml recherché</param>
        /// <returns>Retourne Null si pas trouvé</returns>
        public static string getValueFromDbConfigFile(string Key)
        {
            // Reads dbconfig.xml from the application base directory. With XmlResolver set to
            // null, external resources are not loaded during parsing.
            try
            {
                XmlDocument myXmlConfig_doc = new XmlDocument();
                myXmlConfig_doc.XmlResolver = null;
                myXmlConfig_doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dbconfig.xml"));
                string retour;
                if (myXmlConfig_doc.GetElementsByTagName(Key)[0] != null)
                {
                    // Takes the first element with this tag name anywhere in the file, trims it
                    // and expands %VAR% references, so "%TEMP%\x" becomes the real temp path. A
                    // missing element, a missing file and a parse error all return null.
                    retour = myXmlConfig_doc.GetElementsByTagName(Key)[0].InnerText.Trim();
                    retour = Environment.ExpandEnvironmentVariables(retour);
                }
                else
                    retour = null;

                return retour;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Permet de récupérer une valeur dans le fichier ftpconfig.xml des en cours
        /// </summary>
        /// <param name="Key">nom du noeud Xml recherché</param>
        /// <returns>Retourne Null si pas trouvé</returns>
        public static string getValueFromFtpConfigFile(string Key)
        {
            try
            {
                XmlDocument myXmlConfig_doc = new XmlDocument();
                myXmlConfig_doc.XmlResolver = null;
                myXmlConfig_doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ftpconfig.xml"));
                // A missing element makes the indexer return null, and the resulting exception is
                // caught and turned into null. Unlike the dbconfig reader, environment variables
                // are not expanded.
                return myXmlConfig_doc.GetElementsByTagName(Key)[0].InnerText.Trim();
            }
            catch
            {
                return null;
            }
        }

        #endregion

    }

}
