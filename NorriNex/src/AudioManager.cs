using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace NorriNex {
	/// <summary>
	/// A single static instance does the work. The static methods reach it only after Initialize
	/// has run.
	/// </summary>
	public class AudioManager : GameComponent {
		private static AudioManager               audioManager;
		private AudioEngine  audioEngine;
		private SoundBank    soundBank;
		private WaveBank     musicBank;
		private WaveBank     waveBank;
		
		private AudioManager(Game game, string settingsFile, string musicBankFile, string waveBankFile, string soundBankFile) :
		    base(game) {
			try {
				audioEngine = new AudioEngine(settingsFile);
				// This overload streams the bank from the file, starting at offset 0 with a packet
				// size of 16. The wave bank below is loaded whole.
				musicBank = new WaveBank(audioEngine, musicBankFile, 0, 16);
				waveBank = new WaveBank(audioEngine, waveBankFile);
				soundBank = new SoundBank(audioEngine, soundBankFile);
				// update so cues are ready immediately after initialization
				audioEngine.Update();
			}
			catch( NoAudioHardwareException ) {
				// no audio device exists (e.g. headless server) so disable play calls
				audioEngine = null;
				musicBank = null;
				soundBank = null;
			}
		}
		
		
		/// <summary>
		/// Calling this again replaces the static instance. With a null game the component is never
		/// registered, so nothing calls Update and cues do not advance.
		/// </summary>
		public static void Initialize(Game game, string settingsFile, string musicBankFile, string waveBankFile, string soundBankFile) {
			audioManager = new AudioManager(game, settingsFile, musicBankFile, waveBankFile, soundBankFile);
			if (game != null) {
				game.Components.Add(audioManager);
			}
		}
		
		/// <summary>
		/// Unlike GetCue, this has no null checks. It throws if Initialize was never called or if
		/// no audio hardware was found.
		/// </summary>
		public static AudioCategory GetCategory(string cat) {
			return audioManager.audioEngine.GetCategory(cat);
    }
		
		/// <summary>
		/// Returns null when audio is unavailable, so callers must check the result.
		/// </summary>
		public static Cue GetCue(string cueName) {
			if( audioManager         == null ||
			    audioManager.audioEngine == null ||
			    audioManager.soundBank   == null ||
			    audioManager.musicBank   == null )
				return null;

			return audioManager.soundBank.GetCue(cueName);
		}
		
		public static void PlayCue(string cueName) {
			// if there's no audioEngine, soundbank or wavebank then
			// we're probably running in headless mode. So don't play anything
			if( audioManager         == null ||
			    audioManager.audioEngine == null ||
			    audioManager.soundBank   == null ||
			    audioManager.musicBank   == null )
				return;

			audioManager.soundBank.PlayCue(cueName);
		}

		/// <summary>
		/// The engine must be updated every frame for playing cues to progress.
		/// </summary>
		public override void Update(GameTime gameTime) {
			if (audioEngine != null) {
				audioEngine.Update();
			}
			base.Update(gameTime);
		}
		
		/// <summary>
		/// The banks are released before the engine they were created from.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				if (disposing) {
					if (soundBank != null) {
						soundBank.Dispose();
						soundBank = null;
					}
					if (musicBank != null) {
						musicBank.Dispose();
						musicBank = null;
					}
					if (waveBank != null) {
						waveBank.Dispose();
						waveBank = null;
					}
					if (audioEngine != null) {
						audioEngine.Dispose();
						audioEngine = null;
					}
				}
			}
			finally {
				base.Dispose(disposing);
			}
		}
	}
}
