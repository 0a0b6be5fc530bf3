/*
 * Plays a Song by tying the Clock's ticks to its sorted events. On each tick, OnTick runs every
 * event at the current tick, starting from the saved index i. It then moves one tick forward and
 * either wraps to the loop start or stops at the song's end. Seek rebuilds channel state by
 * replaying all earlier events without sound. Play, Pause, Stop and ticking do nothing until
 * LoadSong's instrument loading has finished.
 */
using System;

namespace Component_SongPlayer {
    public class SongPlayer {
        public readonly AudioEngine AudioEngine;
        public readonly Clock Clock;
        public readonly Synth Synth;
		public event Action PlaybackEnded;
	    public event Action PlaybackLooped;

        /// <summary>
        /// The next song tick to be played.
        /// </summary>
        long currentTick;

        /// <summary>
        /// Index into song.Events of the first event not yet run. OnTick, Seek and Stop keep it in
        /// step with currentTick.
        /// </summary>
        int i;
        bool isPlaying = false;
        bool isSongLoaded = false;
        /// <summary>
        /// -1 means unset. IsLooping needs both bounds set and an end greater than the start.
        /// </summary>
        long loopEnd = -1;
	    long loopStart = -1;
        Song song;

        public SongPlayer(int sampleRate, int channels, int polyphony, InstrumentLoader[] loaders) {
            AudioEngine = new AudioEngine(sampleRate, channels);
            Synth = new Synth(AudioEngine, polyphony, loaders);
            Clock = new Clock(AudioEngine);
            Clock.Tick += OnTick;
        }
        public SongPlayer(AudioEngine audioEngine, Synth synth) {
            AudioEngine = audioEngine;
            Synth = synth;
            Clock = new Clock(AudioEngine);
            Clock.Tick += OnTick;
        }

        public long CurrentTick {
            get { return currentTick; }
        }

        public bool IsLooping {
           get {
                if (loopStart < 0)
                    return false;

                if (loopEnd < 0)
                    return false;

                if (loopEnd <= loopStart)
                    return false;

                return true;
           }
        }

	    public bool IsPlaying {
	        get { return isPlaying; }
	    }

        public long LoopEnd {
            // When not looping, reports the whole song length, or 0 if no song is loaded.
            get { return IsLooping ? loopEnd : song != null ? song.TickCount : 0; }
            set { loopEnd = value;  }
        }

        public long LoopStart {
            get { return IsLooping ? loopStart : 0; }
            set {  loopStart = value; }
        }

	    public Song Song {
	        get { return song; }
	    }

        public void BeginLooping(long start, long end) {
            LoopStart = start;
            LoopEnd = end;
        }

        public float GetSpeed() {
            return Clock.Speed;
        }

        public void LoadSong(Song song, Action<bool> callback = null) {
            // Stop runs while the old song is still set, so its playback state is reset before the
            // song is replaced.
            Stop();

            isSongLoaded = false;
            this.song = song;

            Synth.Reset();

            if (this.song != null) {
                Clock.Tempo = this.song.TempoAtStart;
                Clock.TicksPerBeat = this.song.TicksPerBeat;

                // isSongLoaded becomes true only inside this completion callback. Until then,
                // playback calls are ignored.
                Synth.InstrumentBank.LoadMultipleInstruments(this.song.Programs, () => {
                    isSongLoaded = true;
                    if (callback != null)
                        callback(true);
                });
            } else if (callback != null)
                callback(false);
        }

        public void Pause() {
            if ((song == null) || (!isSongLoaded))
                return;

            // currentTick and i are left as they are, so Play resumes from this point.
            isPlaying = false;
            Synth.AllNotesOff(false);
        }

        public void Play() {
            if ((song == null) || (!isSongLoaded))
                return;

            // Clears only the clock's accumulated frames. The song position is kept.
            Clock.Reset();
            isPlaying = true;
        }

        public void Process(float[] data) {
            Synth.ClearPeaks();
            AudioEngine.Process(data);
        }

        public void ProcessPcm(short[] data, int dataLength, int offset, int count) {
            AudioEngine.ProcessPcm(data, dataLength, offset, count);
        }

        public void Seek(long position) {
            // Resets the synth, then replays every event before position with sound off. Tempo,
            // bank, program, pitch, modulation, volume and pan are applied, while notes and
            // sustain are skipped. For example, with a program change at 0 and a note at 480,
            // seeking to 960 applies the program and leaves i at 2.
            Synth.Reset();
            currentTick = position;

            i = 0;
            foreach (Song.Event e in Song.Events) {
                if (e.Tick >= currentTick)
                    break;

                i += 1;
                ExecuteEvent(e, 0, true);
            }
        }

	    public void SetSpeed(float value) {
            Clock.Speed = value;
	    }

	    public void Stop() {
            if ((song == null) || (!isSongLoaded))
                return;

            Synth.Reset();
            Clock.Reset();
            isPlaying = false;

            // With a loop active, Stop returns to the loop start instead of tick 0.
            if (IsLooping)
                Seek(LoopStart);
            else {
                currentTick = 0;
                i = 0;
            }
        }

        public void StopLooping() {
            LoopStart = -1;
            LoopEnd = -1;
        }

        /// <summary>
        /// silent suppresses only NoteOn, NoteOff and Sustain. All other events change channel
        /// state either way.
        /// </summary>
        void ExecuteEvent(Song.Event songEvent, int offset, bool silent) {
            switch(songEvent.EventType) {
                case Song.Event.Type.NoteOn:
                    if (!silent)
                        Synth.NoteOn(songEvent.Channel, songEvent.Arg1, songEvent.Arg2, offset);
                    break;
                case Song.Event.Type.NoteOff:
                    if (!silent)
                        Synth.NoteOff(songEvent.Channel, songEvent.Arg1, offset);
                    break;
                case Song.Event.Type.Sustain:
                    if (!silent)
                        Synth.SetChannelSustain(songEvent.Channel, songEvent.Arg1 >= 64);
                    break;
                case Song.Event.Type.Tempo:
                    Clock.Tempo = songEvent.Arg1;
                    break;
                case Song.Event.Type.ProgramChange:
                    Synth.SetChannelProgram(songEvent.Channel, songEvent.Arg1);
                    break;
                case Song.Event.Type.BankMajor:
                    Synth.SetChannelBank(songEvent.Channel, songEvent.Arg1);
                    break;
                case Song.Event.Type.PitchBend:
                    // The 14-bit wheel value is centred on 8192, so 0 gives -1, 8192 gives 0 and
                    // 16383 gives about 0.9999.
                    Synth.SetChannelPitchBend(songEvent.Channel, (songEvent.Arg1 - 8192) / 8192.0f);
                    break;
                case Song.Event.Type.Modulation:
                    Synth.SetChannelModulation(songEvent.Channel, songEvent.Arg1 / 127.0f);
                    break;
                case Song.Event.Type.Volume:
                    // Divided by 100, not 127, so a MIDI volume of 127 gives 1.27.
                    Synth.SetChannelVolume(songEvent.Channel, songEvent.Arg1 / 100.0f);
                    break;
                case Song.Event.Type.Pan:
                    Synth.SetChannelPan(songEvent.Channel, Pan.FromMidi(songEvent.Arg1));
                    break;
            }
        }

        /// <summary>
        /// Called once per Clock tick, with the tick's frame offset into the current buffer passed
        /// on to note events.
        /// </summary>
        void OnTick(int offset) {
            if ((song == null) || (!isSongLoaded) || (!isPlaying))
                return;

            long songEnd = song.TickCount;

            Song.Event[] events = song.Events;
            int eventCount = events.Length;
            long tick = currentTick;

            int eventOffset;
            // Starts at i. Events before this tick are skipped, events at this tick are run, and
            // the loop stops at the first later event. That event's index becomes the new i.
            for (eventOffset = i; eventOffset < eventCount; ++eventOffset) {
                Song.Event e = events[eventOffset];
                if (e.Tick > tick)
                    break;
                else if (e.Tick != tick)
                    continue;

                ExecuteEvent(e, offset, false);
            }

            // One song tick per clock tick. LoadSong sets the clock's TicksPerBeat to the song's.
            tick += 1;

            // Impossible, but let's be safe.
            if ((song == null) || (!isSongLoaded) || (!isPlaying))
                return;

            currentTick = tick;
            i = eventOffset;

            if (IsLooping) {
                // With a loop from 960 to 1920, reaching currentTick 1920 seeks back to 960 and
                // raises PlaybackLooped.
                if ((currentTick < LoopStart)|| (currentTick >= LoopEnd)) {
                    Seek(loopStart);
                    if (PlaybackLooped != null)
                        PlaybackLooped();
                }
            } else if (currentTick >= songEnd) {
                // Leaves the position on the last tick, stops playback and releases all notes
                // before raising PlaybackEnded.
                currentTick = songEnd - 1;
                isPlaying = false;
                Synth.AllNotesOff(false);
                if (PlaybackEnded != null)
                    PlaybackEnded();
            }
        }
    }
}
