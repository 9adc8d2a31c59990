/*
 * Exercises the static Utils helpers, one area per test: zip archives, audio conversion and level
 * checks, cutting and joining WAV files, merging HTML corrections, version strings, folder copy
 * and file search, mail and file name checks, number parsing, configuration files, hardware
 * identifiers, and trace and event logs. xUnit builds a new instance for each test, so each test
 * gets its own temporary folder in _dossier, and input audio comes from Audio.Sinus. Tests that
 * change the current directory, dbconfig.xml or ftpconfig.xml put them back in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IxneVio;
using NAudio.Wave;
using Xunit;

namespace BackEnd.Tests
{
    public class IxneVioTests
    {
        private readonly string _dossier = AvecBase.DossierTemporaire();

        [Fact]
        public void ZipEtLesDeuxFormesDUnzip()
        {
            File.WriteAllText(Path.Combine(_dossier, "a.txt"), "A");
            File.WriteAllText(Path.Combine(_dossier, "b?.txt".Replace("?", "")), "B");
            string zip = Path.Combine(_dossier, "x.zip");
            // One listed path does not exist; the archive is still expected to hold a.txt and
            // b.txt, as the flat extraction below shows.
            Utils.ZipFiles(zip, Path.Combine(_dossier, "a.txt"), Path.Combine(_dossier, "b.txt"), Path.Combine(_dossier, "absent.txt"));
            // Opening a.txt with FileShare.None succeeds only if ZipFiles has released its handle
            // on the file.
            using (File.Open(Path.Combine(_dossier, "a.txt"), FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }

            // This overload extracts into a new numbered subfolder, ExtractZip_0 the first time.
            string extrait = Utils.Unzip(zip, Path.Combine(_dossier, "sortie"));
            Assert.Equal(Path.Combine(_dossier, "sortie", "ExtractZip_0"), extrait);
            Assert.Equal("A", File.ReadAllText(Path.Combine(extrait, "a.txt")));
            // A second extraction to the same target goes to ExtractZip_1, so an earlier
            // extraction is never overwritten.
            Assert.Equal(Path.Combine(_dossier, "sortie", "ExtractZip_1"), Utils.Unzip(zip, Path.Combine(_dossier, "sortie")));

            ArrayList liste;
            // With a number and an out list, files are extracted flat into the target, each name
            // prefixed with the number (a.txt gives 3a.txt), and the call returns the target
            // folder.
            Assert.Equal(Path.Combine(_dossier, "plat"), Utils.Unzip(zip, Path.Combine(_dossier, "plat"), 3, out liste));
            // The list follows the order in which the files were zipped.
            Assert.Equal(new[] { Path.Combine(_dossier, "plat", "3a.txt"), Path.Combine(_dossier, "plat", "3b.txt") }, liste.Cast<string>());
            Assert.Equal("B", File.ReadAllText(Path.Combine(_dossier, "plat", "3b.txt")));
        }

        [Fact]
        public void ConversionAudioEnWavEtEnMp3()
        {
            // Source: 2 s of 44.1 kHz stereo.
            string source = Audio.Sinus(Path.Combine(_dossier, "source.wav"), 44100, 2, 2);
            bool erreur;
            StringBuilder journal;
            // The returned FormatAudio describes the source, while the file written is checked
            // below to be 16 kHz mono 16-bit.
            FormatAudio format = Utils.ConvertAudioFile(source, Path.Combine(_dossier, "sortie.wav"), Utils.AudiofileTypes.wav, out erreur, out journal);
            Assert.False(erreur);
            Assert.Equal(44100, format.Frequence);
            Assert.Equal(2, format.Channels);
            Assert.Equal("pcm_s16le", format.Format);
            Assert.Equal(TimeSpan.FromSeconds(2), format.FileDuration);
            using (WaveFileReader sortie = new WaveFileReader(Path.Combine(_dossier, "sortie.wav")))
            {
                Assert.Equal(16000, sortie.WaveFormat.SampleRate);
                Assert.Equal(1, sortie.WaveFormat.Channels);
                Assert.Equal(16, sortie.WaveFormat.BitsPerSample);
            }

            // This overload has no out parameters; the test only checks the MP3 it writes.
            Utils.ConvertAudioFile(source, Path.Combine(_dossier, "sortie.mp3"), Utils.AudiofileTypes.mp3);
            byte[] mp3 = File.ReadAllBytes(Path.Combine(_dossier, "sortie.mp3"));
            // A real MP3 here is over 1000 bytes and starts either with an ID3 tag or with the
            // 0xFF frame sync byte.
            Assert.True(mp3.Length > 1000 && (Encoding.ASCII.GetString(mp3, 0, 3) == "ID3" || mp3[0] == 0xFF));

            // A text file with a .wav name reports failure through the erreur flag rather than by
            // throwing.
            File.WriteAllText(Path.Combine(_dossier, "pas-du-son.wav"), "pas du son");
            Utils.ConvertAudioFile(Path.Combine(_dossier, "pas-du-son.wav"), Path.Combine(_dossier, "rien.wav"), Utils.AudiofileTypes.wav, out erreur, out journal);
            Assert.True(erreur);
        }

        [Fact]
        public void TestAudioFileEtSesDrapeaux()
        {
            // Amplitude 0.002 gives peaks near 65 out of 32767, which should be flagged as weak
            // but neither saturated nor noisy.
            string source = Audio.Sinus(Path.Combine(_dossier, "source.wav"), 22050, 1, 1, 0.002);
            // Counts temp*.wav files in the system temp folder now, so the end of the test can
            // check that TestAudioFile leaves none behind.
            int temporaires = Directory.GetFiles(Path.GetTempPath(), "temp*.wav").Length;
            bool erreur;
            StringBuilder journal;
            FormatAudio format = Utils.TestAudioFile(source, out erreur, out journal);
            Assert.False(erreur);
            Assert.Equal(22050, format.Frequence);
            Assert.Equal(1, format.Channels);
            Assert.Contains("Duration", journal.ToString());
            Assert.True(format.bFaible);
            Assert.False(format.bSature);
            Assert.False(format.bBruit);

            // Amplitude 1 reaches full scale, which should be flagged as saturated and not weak.
            FormatAudio fort = Utils.TestAudioFile(Audio.Sinus(Path.Combine(_dossier, "fort.wav"), 22050, 1, 1, 1), out erreur, out journal);
            Assert.True(fort.bSature);
            Assert.False(fort.bFaible);
            Assert.Equal(temporaires, Directory.GetFiles(Path.GetTempPath(), "temp*.wav").Length);
        }

        [Fact]
        public void DecoupeEtConcatenation()
        {
            // Source: 4 s of 16 kHz mono.
            string source = Audio.Sinus(Path.Combine(_dossier, "source.wav"), 16000, 1, 4);
            // Arguments 1 and 2 are expected to give a clip of about 2 s written as extrait.wav in
            // _dossier.
            Utils.CutFile(source, 1, 2, _dossier, "extrait");
            using (WaveFileReader extrait = new WaveFileReader(Path.Combine(_dossier, "extrait.wav")))
                Assert.InRange(extrait.TotalTime.TotalSeconds, 1.9, 2.1);
            // extrait.wav already exists, so the new clip is expected under a numbered name,
            // extrait0.wav, and the first clip is not overwritten.
            Utils.CutFile(source, 0, 1, _dossier, "extrait");
            Assert.True(File.Exists(Path.Combine(_dossier, "extrait0.wav")));

            List<FileInfo> fichiers = new List<FileInfo> { new FileInfo(source), new FileInfo(Path.Combine(_dossier, "extrait.wav")) };
            // 4 s + 2 s gives the expected length of about 6 s for bout.wav.
            Utils.ConcatenateFiles(fichiers, _dossier, "bout");
            using (WaveFileReader bout = new WaveFileReader(Path.Combine(_dossier, "bout.wav")))
                Assert.InRange(bout.TotalTime.TotalSeconds, 5.9, 6.1);
            // No leftover file named source.wav.wav may remain after concatenation.
            Assert.False(File.Exists(source + ".wav"));

            // Fewer than two files throws a plain Exception with this French message; the output
            // name argument is omitted here.
            Exception refus = Assert.Throws<Exception>(() => Utils.ConcatenateFiles(fichiers.Take(1).ToList(), _dossier));
            Assert.Equal("Vous devez sélectionner au moins 2 fichiers à concaténer", refus.Message);
        }

        /// <summary>
        /// Builds an HTML correction page with two timed segments: speaker S1 with word "mot"+debut
        /// at debut, then S2 with "fin"+debut at suite, each word with length 1 and its own score.
        /// For example ("10", "15", 1) gives mot10 at 10 and fin10 at 15, both with score 1.
        /// </summary>
        private static string Transcription(string debut, string suite, int score, int scoreFin = 1)
        {
            return "<html><body><input type=\"hidden\" startTime=\"" + debut + "\">"
                + "<sync startTime=\"" + debut + "\"></sync><span locuteur=\"S1\"><a timeStart=\"" + debut + "\" length=\"1\" score=\"" + score + "\">mot" + debut + "</a></span>"
                + "<sync startTime=\"" + suite + "\"></sync><span locuteur=\"S2\"><a timeStart=\"" + suite + "\" length=\"1\" score=\"" + scoreFin + "\">fin" + debut + "</a></span></body></html>";
        }

        [Fact]
        public void FusionDeDeuxCorrections()
        {
            string ancien = Environment.CurrentDirectory;
            // The current directory is set to the scratch folder for MergeCorrections and restored
            // in finally, so later tests keep their own.
            Environment.CurrentDirectory = _dossier;
            try
            {
                // un.html and trois.html cover the same times 0 and 5 with scores swapped: 2 then
                // 1 in un.html, 1 then 2 in trois.html.
                File.WriteAllText(Path.Combine(_dossier, "un.html"), Transcription("0", "5", 2), Encoding.GetEncoding("ISO-8859-1"));
                File.WriteAllText(Path.Combine(_dossier, "deux.html"), Transcription("10", "15", 1), Encoding.GetEncoding("ISO-8859-1"));
                File.WriteAllText(Path.Combine(_dossier, "trois.html"), Transcription("0", "5", 1, 2), Encoding.GetEncoding("ISO-8859-1"));
                Audio.Sinus(Path.Combine(_dossier, "deux.wav"), 8000, 1, 1);
                // deux is given as a zip holding its HTML and its audio, while the other two are
                // bare HTML files.
                Utils.ZipFiles(Path.Combine(_dossier, "deux.zip"), Path.Combine(_dossier, "deux.html"), Path.Combine(_dossier, "deux.wav"));
                string sortie = Path.Combine(_dossier, "fusion");
                Directory.CreateDirectory(sortie);

                // The inputs are listed out of time order; the merged text is expected in time
                // order, with segments at 0 and 5 before those at 10 and 15.
                Utils.MergeCorrections(new List<FileInfo> { new FileInfo(Path.Combine(_dossier, "deux.zip")), new FileInfo(Path.Combine(_dossier, "un.html")), new FileInfo(Path.Combine(_dossier, "trois.html")) }, sortie, "Fusion");

                string html = File.ReadAllText(Path.Combine(sortie, "Fusion.html"));
                // The merged file begins with a body tag carrying inline Arial 10pt styling.
                Assert.StartsWith("<body style='font-family:Arial;font-size:10pt;'>", html);
                Assert.True(html.IndexOf("mot0") < html.IndexOf("fin0") && html.IndexOf("fin0") < html.IndexOf("mot10") && html.IndexOf("mot10") < html.IndexOf("fin10"));
                // The expected names fit "S", then the file's 1-based place in the list, then the
                // original number: deux.zip's S1 gives S11, and un.html's S1 gives S21.
                Assert.Contains("locuteur=\"S11\"", html);
                Assert.Contains("locuteur=\"S21\"", html);
                // la correction du dernier segment de trois.html l'emporte, son locuteur renuméroté
                Assert.Contains("locuteur=\"S32\"", html);
                // un.html's segment at 5 (score 1) must give way to trois.html's (score 2), so S22
                // is absent.
                Assert.DoesNotContain("locuteur=\"S22\"", html);
                ArrayList contenu;
                // Prefix 0 in Unzip adds a leading 0 to each name, so the archive is expected to
                // store Fusion.html and 0deux.wav.
                Utils.Unzip(Path.Combine(sortie, "Fusion.zip"), Path.Combine(_dossier, "verif"), 0, out contenu);
                Assert.Equal(new[] { "0Fusion.html", "00deux.wav" }, contenu.Cast<string>().Select(Path.GetFileName));
            }
            finally
            {
                Environment.CurrentDirectory = ancien;
            }
        }

        [Fact]
        public void VersionsCopieEtFichiers()
        {
            Assert.Equal("00002000010000000012", Utils.GetVersion("2.1.0.12"));
            Assert.Equal("00000000000000000000", Utils.GetVersion(null));
            // Padding makes ordinal string order match numeric order, so 2.10 (…00010…) sorts
            // above 2.9 (…00009…).
            Assert.True(string.CompareOrdinal(Utils.GetVersion("2.10.0.0"), Utils.GetVersion("2.9.9.9")) > 0);

            Directory.CreateDirectory(Path.Combine(_dossier, "src", "sous"));
            File.WriteAllText(Path.Combine(_dossier, "src", "a.wav"), "a");
            File.WriteAllText(Path.Combine(_dossier, "src", "b.mp3"), "b");
            File.WriteAllText(Path.Combine(_dossier, "src", "c.txt"), "c");
            File.WriteAllText(Path.Combine(_dossier, "src", "sous", "d.wav"), "d");
            // The copy is expected to include subfolders and their files.
            Utils.FolderCopy(Path.Combine(_dossier, "src"), Path.Combine(_dossier, "dst"));
            Assert.Equal("d", File.ReadAllText(Path.Combine(_dossier, "dst", "sous", "d.wav")));

            // The '|' separates several patterns; c.txt matches none, and the sous folder is not
            // searched with TopDirectoryOnly.
            Assert.Equal(new[] { "a.wav", "b.mp3" }, Utils.GetFiles(Path.Combine(_dossier, "dst"), "*.wav|*.mp3", SearchOption.TopDirectoryOnly).Select(Path.GetFileName));
            // AllDirectories also finds sous/d.wav, giving a.wav and d.wav.
            Assert.Equal(2, Utils.GetFiles(Path.Combine(_dossier, "dst"), "*.wav", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void MailsNomsDeFichierEtConversions()
        {
            Assert.True(Utils.CheckMailAddress("paul.martin@exemple.fr"));
            // Only a bare address is accepted; the display-name form is rejected, and null gives
            // false instead of throwing.
            Assert.False(Utils.CheckMailAddress("Paul <paul@exemple.fr>"));
            Assert.False(Utils.CheckMailAddress("pas un mail"));
            Assert.False(Utils.CheckMailAddress(null));

            // Spaces, '/' and '"' each become '_', while the dot of the extension is kept; null
            // passes through as null.
            Assert.Equal("Entretien_du_1_2_.wav", Utils.FilenameConvert("Entretien du 1/2\".wav"));
            Assert.Null(Utils.FilenameConvert(null));

            // Both '.' and ',' are accepted as the decimal separator, whatever the current
            // culture.
            Assert.Equal(1.5, Utils.ConversionStringToDouble("1.5"));
            Assert.Equal(1.5, Utils.ConversionStringToDouble("1,5"));
            // On bad input the double version throws FormatException, while the float version
            // returns 0.
            Assert.Throws<FormatException>(() => Utils.ConversionStringToDouble("abc"));
            Assert.Equal(2.25f, Utils.ConversionStringToFloat("2.25"));
            Assert.Equal(2.25f, Utils.ConversionStringToFloat("2,25"));
            Assert.Equal(0f, Utils.ConversionStringToFloat("abc"));

            // Seconds to TimeSpan: 3723.5 s is 3 723 500 ms; with true the fraction is dropped,
            // giving 1 h 2 min 3 s.
            Assert.Equal(TimeSpan.FromMilliseconds(3723500), Utils.conversionToTimeSpan(3723.5f));
            Assert.Equal(new TimeSpan(1, 2, 3), Utils.conversionToTimeSpan(3723.5f, true));
        }

        [Fact]
        public void FichiersDeConfiguration()
        {
            string dbconfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dbconfig.xml");
            // The real dbconfig.xml next to the tests is edited, so its text is kept and written
            // back in finally.
            string original = File.ReadAllText(dbconfig);
            try
            {
                Assert.Contains("Data Source=", Utils.getValueFromDbConfigFile("ConnectionString"));
                // A missing key gives null rather than an exception.
                Assert.Null(Utils.getValueFromDbConfigFile("CleAbsente"));
                Environment.SetEnvironmentVariable("VELMETRA_TEST", "/srv/velmetra");
                // The value is trimmed and environment variables are expanded: "
                // %VELMETRA_TEST%/Projets " gives "/srv/velmetra/Projets".
                File.WriteAllText(dbconfig, original.Replace("</configuration>", "<Dossier> %VELMETRA_TEST%/Projets </Dossier></configuration>"));
                Assert.Equal("/srv/velmetra/Projets", Utils.getValueFromDbConfigFile("Dossier"));
            }
            finally
            {
                File.WriteAllText(dbconfig, original);
            }

            string ftpconfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ftpconfig.xml");
            // The FTP config may not exist; it is written back afterwards only if it existed
            // before.
            string ftpOriginal = File.Exists(ftpconfig) ? File.ReadAllText(ftpconfig) : null;
            try
            {
                File.WriteAllText(ftpconfig, "<configuration><TransfertSecurise> false </TransfertSecurise><Hote>%VELMETRA_TEST%</Hote></configuration>");
                Assert.Equal("false", Utils.getValueFromFtpConfigFile("TransfertSecurise"));
                // Values from the FTP config are trimmed but environment variables are not
                // expanded, so the text stays as written.
                Assert.Equal("%VELMETRA_TEST%", Utils.getValueFromFtpConfigFile("Hote"));
                Assert.Null(Utils.getValueFromFtpConfigFile("CleAbsente"));
                File.Delete(ftpconfig);
                // With the file deleted, lookups give null instead of throwing.
                Assert.Null(Utils.getValueFromFtpConfigFile("TransfertSecurise"));
            }
            finally
            {
                if (ftpOriginal != null)
                    File.WriteAllText(ftpconfig, ftpOriginal);
            }
        }

        [Fact]
        public void IdentifiantsMateriel()
        {
            List<string> macs = Utils.getMACAddresses();
            // Each MAC address is expected as 12 uppercase hex digits with no separators.
            Assert.All(macs, mac => Assert.Matches("^[0-9A-F]{12}$", mac));
            List<string> cpus = Utils.getCPUIds();
            List<string> ids = Utils.getIdsMateriel();
            // Expected count: cpus × macs × 2 + macs + cpus; with 1 CPU and 2 MAC addresses, 4 + 2
            // + 1 = 7 identifiers.
            Assert.Equal(cpus.Count * macs.Count * 2 + macs.Count + cpus.Count, ids.Count);
            // The bare MAC addresses come right after the first cpus × macs entries.
            Assert.Equal(macs, ids.Skip(cpus.Count * macs.Count).Take(macs.Count));
        }

        [Fact]
        public void TraceEtJournal()
        {
            string ancien = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _dossier;
            try
            {
                // trace.log is written in the current directory, so it lands in the scratch
                // folder; each line ends with " - Method => message".
                Utils.Trace("Methode", "message de trace");
                Assert.EndsWith(" - Methode => message de trace" + Environment.NewLine, File.ReadAllText(Path.Combine(_dossier, "trace.log")));
            }
            finally
            {
                Environment.CurrentDirectory = ancien;
            }

            // MONO_EVENTLOG_TYPE set to local:<folder> makes Mono's EventLog keep entries as files
            // under that folder, where the test then looks for the writeLog text in a .log file.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(_dossier, "journal"));
            Utils.writeLog("entrée du journal VELMETRA");
            Assert.Contains(Directory.GetFiles(Path.Combine(_dossier, "journal"), "*.log", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("entrée du journal VELMETRA"));
        }
    }
}
