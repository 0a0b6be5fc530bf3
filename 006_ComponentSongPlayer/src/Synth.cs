/*
 * Synthesizer front end that keeps per-channel controller state and per-track mix state in two
 * 18-entry arrays sharing one index, plus a fixed pool of voices registered with the AudioEngine
 * at construction. NoteOn resolves the channel's instrument from the InstrumentBank, applies
 * transposition and starts one voice per matching region. It takes voices round-robin but skips
 * ahead to an inactive one when possible. While the sustain pedal is down, NoteOff only flags
 * voices, and SetChannelSustain releases them when it lifts. Muting a track releases its voices
 * and blocks later note events, and SetPeak keeps per-channel maxima until ClearPeaks.
 */
namespace Component_SongPlayer
{
    /// <summary>
    /// The main class of the synth.
    /// </summary>
    public sealed class Synth
    {
        /// <summary>
        /// Index into the channel and track arrays; this channel and MetronomeChannel start with
        /// isDrum set.
        /// </summary>
        public const int DrumsChannel = 10;
        public const int MetronomeChannel = 17;
        /// <summary>
        /// Valid channel and track indices are 0..17; the accessors do no range checking, so other
        /// values throw.
        /// </summary>
        private const int MaxChannels = 18;

        public readonly AudioEngine AudioEngine;
        public readonly InstrumentBank InstrumentBank;
        private readonly Channel[] channels = new Channel[MaxChannels];
        private readonly int polyphony;
        private readonly float[] peaks = new float[MaxChannels];
        private readonly Track[] tracks = new Track[MaxChannels];
        /// <summary>
        /// Fixed pool of polyphony voices, reused rather than created per note.
        /// </summary>
        private readonly Voice[] voices;
        private int globalTranspose = 0;
        private float globalVolume = 1f;
        /// <summary>
        /// Next slot for GetNextVoice, cycling 0..polyphony-1.
        /// </summary>
        private int voiceIndex;

        /// <summary>
        /// Loads the InstrumentBank from the loaders after the private constructor builds channels,
        /// tracks and voices.
        /// </summary>
        public Synth(AudioEngine engine, int polyphony, InstrumentLoader[] loaders) : this(engine, polyphony)
        {
            this.InstrumentBank = new InstrumentBank(loaders);
        }

        /// <summary>
        /// Copies settings onto a new engine; Channel and Track are structs, so their values are
        /// copied and later changes stay separate. Voices start fresh, and the copy runs after the
        /// private constructor, so the source's metronome mute replaces the default.
        /// </summary>
        public Synth(AudioEngine engine, Synth synth) : this(engine, synth.polyphony)
        {
            globalTranspose = synth.globalTranspose;
            globalVolume = synth.globalVolume;
            this.InstrumentBank = synth.InstrumentBank;
            for (int i = 0; i < MaxChannels; i++)
            {
                this.channels[i] = synth.channels[i];
                this.tracks[i] = synth.tracks[i];
            }
        }

        /// <summary>
        /// Each voice gets this synth, its pool index and registration with the engine; NoteOff
        /// relies on Index matching the array position.
        /// </summary>
        private Synth(AudioEngine engine, int polyphony)
        {
            this.AudioEngine = engine;
            this.polyphony = polyphony;
            this.voices = new Voice[polyphony];

            for (int i = 0; i < MaxChannels; i++)
            {
                this.channels[i] = new Channel { channel = i };
                this.channels[i].Reset();
                this.tracks[i] = new Track { track = i };
                this.tracks[i].Reset();
                this.peaks[i] = 0f;
            }

            this.channels[DrumsChannel].isDrum = true;
            this.channels[MetronomeChannel].isDrum = true;

            for (int i = 0; i < polyphony; i++)
            {
                var voice = new Voice(this);
                voice.Index = i;
                engine.Add(voice);
                this.voices[i] = voice;
            }

            // Unmutes the metronome track by default.
            Metronome = true;
        }

        /// <summary>
        /// Gets the number of active voices.
        /// </summary>
        public int ActiveVoiceCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < this.voices.Length; i++)
                {
                    if (this.voices[i].IsActive)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Stored as the inverted mute flag of the metronome track.
        /// </summary>
        public bool Metronome
        {
            get
            {
                return !this.tracks[MetronomeChannel].mute;
            }
            set
            {
                this.tracks[MetronomeChannel].mute = !value;
            }
        }

        /// <summary>
        /// Stops all notes from playing on all tracks and channels.
        /// </summary>
        public void AllNotesOff(bool force = false)
        {
            foreach (var voice in this.voices)
            {
                if (voice.IsActive)
                {
                    // force cuts voices at once by deactivating them; otherwise each goes through
                    // its own NoteOff with zero offset.
                    if (force)
                    {
                        voice.IsActive = false;
                    }
                    else
                    {
                        voice.NoteOff(0);
                    }
                }
            }
        }

        public void ClearPeaks()
        {
            for (int i = 0; i < this.peaks.Length; i++)
            {
                this.peaks[i] = 0f;
            }
        }

        public int GetChannelBank(int channel)
        {
            return this.channels[channel].bank;
        }

        public bool GetChannelIsDrum(int channel)
        {
            return this.channels[channel].isDrum;
        }

        public float GetChannelPan(int channel)
        {
            return this.channels[channel].pan;
        }

        public float GetChannelPitchBend(int channel)
        {
            // Scaled by the sensitivity: a bend of 0.5 with the default sensitivity of 2 returns
            // 1.
            return this.channels[channel].pitchBend * this.channels[channel].pitchBendSensitivity;
        }

        public int GetChannelProgram(int channel)
        {
            return this.channels[channel].program;
        }

        public bool GetChannelSustain(int channel)
        {
            return this.channels[channel].isSustainPedalDown;
        }

        public float GetChannelVolume(int channel)
        {
            return this.channels[channel].volume;
        }

        public int GetGlobalTranspose()
        {
            return this.globalTranspose;
        }

        public float GetGlobalVolume()
        {
            return this.globalVolume;
        }

        public float GetModulation(int channel)
        {
            return this.channels[channel].modulation;
        }

        public float GetPeak(int channel)
        {
            return this.peaks[channel];
        }

        /// <summary>
        /// The solo scan covers every track including the metronome, so soloing the metronome track
        /// silences all other tracks.
        /// </summary>
        public bool GetTrackAudible(int track)
        {
            // ignore the other tracks when on metronome channel
            if (track == MetronomeChannel)
            {
                return !GetTrackMute(track);
            }

            // when any track is solo, only solo tracks are audible
            var anySolo = false;
            for (int i = 0; i < this.tracks.Length; i++)
            {
                anySolo |= GetTrackSolo(i);
            }
            if (anySolo && !GetTrackSolo(track))
            {
                return false;
            }

            return !GetTrackMute(track);
        }

        public bool GetTrackMute(int track)
        {
            return this.tracks[track].mute;
        }

        public bool GetTrackSolo(int track)
        {
            return this.tracks[track].solo;
        }

        public int GetTrackTranspose(int track)
        {
            return this.tracks[track].transpose;
        }

        public float GetTrackVolume(int track)
        {
            return this.tracks[track].volume;
        }

        /// <summary>
        /// Matches by channel and OriginalNote, the number before transposition, so a note-off uses
        /// the same number as its note-on; every matching voice is affected, covering layered
        /// regions.
        /// </summary>
        public void NoteOff(int channel, int note, int offset = 0)
        {
            // Note-offs are dropped on muted tracks as well; SetTrackMute releases the notes still
            // sounding on a track when it is muted.
            if (this.tracks[channel].mute)
            {
                return;
            }
            for (int i = 0; i < this.voices.Length; i++)
            {
                Voice voice = this.voices[i];
                if (voice.IsActive && voice.IsOn)
                {
                    if (voice.Channel == channel)
                    {
                        if (voice.OriginalNote == note)
                        {
                            // The voice keeps sounding and is flagged, to be released when
                            // SetChannelSustain lifts the pedal.
                            if (this.channels[channel].isSustainPedalDown)
                            {
                                this.voices[voice.Index].IsSustained = true;
                            }
                            else
                            {
                                voice.NoteOff(offset);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The channel doubles as the track index for mute and transpose.
        /// </summary>
        public void NoteOn(int channel, int note, int velocity, int offset = 0)
        {
            if (this.tracks[channel].mute)
            {
                return;
            }
            // Velocity 0 is treated as a note-off, as in MIDI.
            if (velocity == 0)
            {
                NoteOff(channel, note, 0);
                return;
            }
            bool isDrum = this.channels[channel].isDrum;
            int program = this.channels[channel].program;
            // No instrument for this drum flag, bank and program means the note is dropped
            // silently.
            Instrument instrument = this.InstrumentBank.GetInstrument(isDrum, this.channels[channel].bank, program);
            if (instrument == null)
            {
                return;
            }
            bool ignoreNote = program >= 112; // ignore note calculations for SFX channels
            // Others add global and track transpose, e.g. note 60 with global +2 and track -1
            // sounds as 61.
            int actualNote = isDrum || ignoreNote ? note : note + GetGlobalTranspose() + GetTrackTranspose(channel);
            int count = instrument.Regions.Count;
            // Each region matching note and velocity gets its own voice, so layered regions sound
            // together.
            for (int i = 0; i < count; i++)
            {
                Instrument.Region region = instrument.Regions[i];
                if (region.Matches(actualNote, velocity))
                {
                    // If no voice is inactive, the one at voiceIndex is reused while still active.
                    MoveToFreeVoice();
                    Voice voice = GetNextVoice();
                    voice.NoteOn(region, channel, note, actualNote, velocity, offset);
                }
            }
        }

        /// <summary>
        /// Deactivates every voice at once and resets channel state for indices 1 and up except the
        /// metronome; track settings, peaks and isDrum flags, which Channel.Reset does not touch,
        /// stay as they are.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < this.voices.Length; i++)
            {
                this.voices[i].IsActive = false;
            }
            for (int i = 1; i < this.channels.Length; i++)
            {
                if (i != MetronomeChannel)
                {
                    this.channels[i].Reset();
                }
            }
        }

        public void SetChannelBank(int channel, int bank)
        {
            this.channels[channel].bank = bank;
        }

        public void SetChannelIsDrum(int channel, bool value)
        {
            this.channels[channel].isDrum = value;
        }

        public void SetChannelModulation(int channel, float value)
        {
            this.channels[channel].modulation = value;
        }

        public void SetChannelPan(int channel, float value)
        {
            this.channels[channel].pan = value;
        }

        public void SetChannelPitchBend(int channel, float value)
        {
            this.channels[channel].pitchBend = value;
        }

        public void SetChannelPitchBendSensitivity(int channel, float value)
        {
            this.channels[channel].pitchBendSensitivity = value;
        }

        public void SetChannelProgram(int channel, int program)
        {
            this.channels[channel].program = program;
        }

        public void SetChannelSustain(int channel, bool value)
        {
            this.channels[channel].isSustainPedalDown = value;
            // Lifting the pedal releases every voice of this channel that NoteOff flagged as
            // sustained.
            if (!value)
            {
                for (int i = 0; i < this.polyphony; i++)
                {
                    if (this.voices[i].IsSustained && this.voices[i].Channel == channel)
                    {
                        this.voices[i].NoteOff(0);
                    }
                }
            }
        }

        public void SetChannelVolume(int channel, float value)
        {
            this.channels[channel].volume = value;
        }

        /// <summary>
        /// A real change releases all notes normally first; SetTrackTranspose has no such release.
        /// </summary>
        public void SetGlobalTranspose(int value)
        {
            if (this.globalTranspose != value)
            {
                AllNotesOff(false);
            }
            this.globalTranspose = value;
        }

        public void SetGlobalVolume(float value)
        {
            this.globalVolume = value;
        }

        /// <summary>
        /// Keeps the running maximum; only ClearPeaks lowers it.
        /// </summary>
        public void SetPeak(int channel, float value)
        {
            float peak = this.peaks[channel];
            if (value > peak)
            {
                this.peaks[channel] = value;
            }
        }

        /// <summary>
        /// Only a change from unmuted to muted releases the track's active voices, matched by
        /// channel since track and channel share an index; unmuting starts nothing.
        /// </summary>
        public void SetTrackMute(int track, bool value)
        {
            if (value && !this.tracks[track].mute)
            {
                for (int i = 0; i < this.voices.Length; i++)
                {
                    if (this.voices[i].IsActive && this.voices[i].Channel == track)
                    {
                        this.voices[i].NoteOff(0);
                    }
                }
            }
            this.tracks[track].mute = value;
        }

        public void SetTrackSolo(int track, bool value)
        {
            this.tracks[track].solo = value;
        }

        public void SetTrackTranspose(int track, int value)
        {
            this.tracks[track].transpose = value;
        }

        public void SetTrackVolume(int track, float value)
        {
            this.tracks[track].volume = value;
        }

        /// <summary>
        /// Round-robin: with polyphony 4, successive calls return slots 0, 1, 2, 3, 0.
        /// </summary>
        private Voice GetNextVoice()
        {
            Voice result = this.voices[this.voiceIndex];
            this.voiceIndex = this.voiceIndex == this.polyphony - 1 ? 0 : this.voiceIndex + 1;
            return result;
        }

        /// <summary>
        /// Leaves voiceIndex alone if that slot is free, else scans forward circularly for an
        /// inactive voice. With polyphony 4, voiceIndex 1 and voices 1 and 2 busy, it moves to 3;
        /// if all are busy it stays put and the next note takes that voice.
        /// </summary>
        private void MoveToFreeVoice()
        {
            if (!this.voices[this.voiceIndex].IsActive)
            {
                return;
            }
            for (int i = 1; i < this.polyphony; i++)
            {
                int index = (this.voiceIndex + i) % this.polyphony;
                if (!this.voices[index].IsActive)
                {
                    this.voiceIndex = index;
                    return;
                }
            }
        }

        /// <summary>
        /// Stored by value in the array, so changes must go through channels[i] directly.
        /// </summary>
        private struct Channel
        {
            public int channel;
            public bool isDrum;
            public bool isSustainPedalDown;
            public float pitchBendSensitivity;
            public float pitchBend;
            public float modulation;
            public int bank;
            public int program;
            public float pan;
            public float volume;

            /// <summary>
            /// Restores controller defaults such as pitch bend sensitivity 2 and volume 1; channel
            /// and isDrum are kept.
            /// </summary>
            public void Reset()
            {
                this.isSustainPedalDown = false;
                this.pitchBend = 0f;
                this.pitchBendSensitivity = 2f;
                this.modulation = 0f;
                this.program = 0;
                this.bank = 0;
                this.pan = 0f;
                this.volume = 1f;
            }
        }

        private struct Track
        {
            public int track;
            public float volume;
            public int transpose;
            public bool mute;
            public bool solo;

            /// <summary>
            /// Unity volume, no transpose, neither muted nor soloed.
            /// </summary>
            public void Reset()
            {
                this.volume = 1f;
                this.transpose = 0;
                this.mute = false;
                this.solo = false;
            }
        }
    }
}
