/*
 * Wraps a source stream in NAudio's WaveChannel32, forwarding reads and volume unchanged while
 * scaling the reported length, position and sample rate by a factor chosen from Speeds. The
 * Position setter divides by that factor so the getter reads the same value back.
 */
using NAudio.Wave;

namespace SyreNor
{
	public enum Speeds : int
	{
		Vitesse0,
		Vitesse1,
		Vitesse2,
		Vitesse3,
		Vitesse4
	}

	public class WaveChannel32Modified : WaveStream
	{
		private WaveChannel32 _inputStream;

		/// <summary>
		/// Scales rate, length and position; 1.0 leaves them unchanged.
		/// </summary>
		private float _waveFormatVitesse; // * _waveFormat.SampleRate
		private Speeds _vitesseLecture;

		public Speeds VitesseLecture {
			get { return _vitesseLecture; }
			set {
				_vitesseLecture = value;
				// Each defined speed maps to a factor; any other value keeps the previous factor.
				switch(VitesseLecture) {
					case Speeds.Vitesse0:
						_waveFormatVitesse = 0.8f;
						break;
					case Speeds.Vitesse1:
						_waveFormatVitesse = 0.9f;
						break;
					case Speeds.Vitesse2:
						_waveFormatVitesse = 1.0f;
						break;
					case Speeds.Vitesse3:
						_waveFormatVitesse = 1.2f;
						break;
					case Speeds.Vitesse4:
						_waveFormatVitesse = 1.4f;
						break;
					default:
						break;
				}
			}
		}

		public WaveChannel32Modified(WaveStream AudioStream) {
			_inputStream = new NAudio.Wave.WaveChannel32(AudioStream);
            _inputStream.Position = 0;
			// Starting at Vitesse2 makes the factor 1.0 before any speed change.
			VitesseLecture = Speeds.Vitesse2;
		}

		public override int Read(byte[] buffer, int offset, int count) {
			return _inputStream.Read(buffer, offset, count);
		}

        public float Volume {
            get { return _inputStream.Volume; }
            set {
                if (value == _inputStream.Volume)
                    return;

                _inputStream.Volume = value;
            }
        }

		public override long Length {
			// E.g. 1,000,000 input bytes at Vitesse3 report as 1,200,000.
			get { return (long)(_inputStream.Length * _waveFormatVitesse); }
		}

		public override WaveFormat WaveFormat {
			// E.g. 44100 Hz at Vitesse0 becomes 35280 Hz; the channel count is fixed at 2.
			get { return WaveFormat.CreateIeeeFloatWaveFormat((int)(_inputStream.WaveFormat.SampleRate * _waveFormatVitesse), 2); }
		}

		public override long Position {
			get { return (long)(_inputStream.Position * _waveFormatVitesse); }
			set { 
				// Kept only for a speed outside the switch.
				_inputStream.Position = value;

				if(_waveFormatVitesse != 0)
					switch(VitesseLecture) {
						case Speeds.Vitesse0:
							// E.g. 8000 maps to input 10000, which the getter reads back as 8000.
							_inputStream.Position = (10 * value) / 8;
							break;
						case Speeds.Vitesse1:
							_inputStream.Position = (10 * value) / 9;
							break;
						case Speeds.Vitesse2:
							_inputStream.Position = (10 * value) / 10;
							break;
						case Speeds.Vitesse3:
							_inputStream.Position = (10 * value) / 12;
							break;
						case Speeds.Vitesse4:
							_inputStream.Position = (10 * value) / 14;
							break;
						default:
							break;
					}
			}
		}
	}
}
