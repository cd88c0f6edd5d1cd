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
		private WaveBank     waveBank;
		private WaveBank     musicBank;
		
		private AudioManager(Game game, string settingsFile, string waveBankFile, string waveBankFile2, string soundBankFile) :
		    base(game) {
			try {
				audioEngine = new AudioEngine(settingsFile);
				// This overload streams the bank from the file, starting at offset 0 with a packet
				// size of 16. The music bank below is loaded whole.
				waveBank = new WaveBank(audioEngine, waveBankFile, 0, 16);
				musicBank = new WaveBank(audioEngine, waveBankFile2);
				soundBank = new SoundBank(audioEngine, soundBankFile);
				// update so cues are ready immediately after initialization
				audioEngine.Update();
			}
			catch( NoAudioHardwareException ) {
				// no audio device exists (e.g. headless server) so disable play calls
				audioEngine = null;
				waveBank = null;
				soundBank = null;
			}
		}
		
		
		/// <summary>
		/// Calling this again replaces the static instance. With a null game the component is never
		/// registered, so nothing calls Update and cues do not advance.
		/// </summary>
		public static void Initialize(Game game, string settingsFile, string waveBankFile, string waveBankFile2, string soundBankFile) {
			audioManager = new AudioManager(game, settingsFile, waveBankFile, waveBankFile2, soundBankFile);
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
			    audioManager.waveBank    == null )
				return null;

			return audioManager.soundBank.GetCue(cueName);
		}
		
		public static void PlayCue(string cueName) {
			// if there's no audioEngine, soundbank or wavebank then
			// we're probably running in headless mode. So don't play anything
			if( audioManager         == null ||
			    audioManager.audioEngine == null ||
			    audioManager.soundBank   == null ||
			    audioManager.waveBank    == null )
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
					if (waveBank != null) {
						waveBank.Dispose();
						waveBank = null;
					}
					if (musicBank != null) {
						musicBank.Dispose();
						musicBank = null;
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
