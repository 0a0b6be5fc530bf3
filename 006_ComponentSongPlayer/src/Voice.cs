/*
 * Plays one note of a sampled instrument region and mixes it into an interleaved stereo buffer,
 * either float or 16-bit PCM. NoteOn takes sample data, loop points, gains and envelope rates from
 * the region and from the synth's per-channel settings. Each later Process or ProcessPcm call then
 * steps a fractional read position through the sample, adding linearly interpolated values to the
 * buffer. Pitch bend and LFO modulation are read once per block, while the envelope is read every
 * 128 frames and its gain is ramped between those reads. The voice marks itself inactive when the
 * envelope goes idle, the sample ends or its track is not audible.
 */
using System;
using System.Diagnostics;

namespace Component_SongPlayer
{
    public class Voice : AudioNode
    {
        /// <summary>
        /// Number of output frames between envelope reads; the envelope gain is ramped linearly
        /// across each span.
        /// </summary>
        private const int ControlRate = 128;
        private readonly Envelope envelope = new Envelope();

        private readonly LFO lfo = new LFO();

        private readonly Synth synth;
        /// <summary>
        /// Source frames advanced per output frame, before pitch bend and LFO are applied.
        /// </summary>
        private double baseIncrement;
        private float baseVoiceGain;
        public int Channel;
        private double end;
        private bool envelopeFinished;
        private float envelopeGain;
        private float envelopeIncrement;
        /// <summary>
        /// Set when NoteOff arrives with an offset later than the pending start offset; the release
        /// is then applied after the next block has been rendered.
        /// </summary>
        private bool executeDelayedNoteOff;
        private int frameCounter;
        public int Index;
        private bool isLooping;
        public bool IsOn;
        public bool IsSustained;
        private short[] leftData;
        /// <summary>
        /// Loop wraps left before looping stops; at zero or below it is never counted down, so
        /// looping goes on until NoteOff clears it for Sustain regions.
        /// </summary>
        private int loopCount;
        private double loopEnd;
        private double loopStart;
        private double loopWidth;
        /// <summary>
        /// Frame within the next block where rendering starts, so a note can begin mid-block; reset
        /// to 0 once that block is rendered.
        /// </summary>
        private int offset;
        /// <summary>
        /// Fractional read position in source frames; its integer part indexes leftData and
        /// rightData.
        /// </summary>
        private double phase;
        public int OriginalNote;
        private Instrument.Region region;
        private short[] rightData;

        private float voiceGainL = 0.25f;
        private float voiceGainR = 0.25f;

        public Voice(Synth synth)
        {
            this.synth = synth;
            IsActive = false;
        }

        public void NoteOff(int offset)
        {
            // A note-off later than the pending start is only flagged. Otherwise OneShot regions
            // ignore note-off and play to their end or through their counted loops, Sustain
            // regions stop looping so playback runs past loopEnd to end, and the envelope is gated
            // off to start its release.
            if (offset > this.offset)
            {
                executeDelayedNoteOff = true;
            }
            else
            {
                if (region.Loop == Instrument.LoopMode.OneShot)
                {
                    return;
                }

                if (region.Loop == Instrument.LoopMode.Sustain)
                {
                    isLooping = false;
                }

                IsOn = false;
                envelope.Gate(false);
                IsSustained = false;
            }
        }


        public void NoteOn(Instrument.Region region, int channel, int originalNote, int transposedNote, int velocity,
            int offset)
        {
            this.region = region;
            // A null region is stored and the method returns without activating the voice or
            // resetting the rest of its state.
            if (this.region == null)
            {
                return;
            }

            executeDelayedNoteOff = false;
            Channel = channel;
            OriginalNote = originalNote;
            IsSustained = false;
            IsOn = true;
            this.offset = offset;

            var vol = Volume.Calculate(velocity, this.region.Volume);
            var globalVol = synth.GetGlobalVolume();
            var trackVol = synth.GetTrackVolume(channel);
            var channelVol = synth.GetChannelVolume(channel);
            // The gain is a plain product; for example, with every factor at 1 except a channel
            // volume of 0.5, baseVoiceGain is 0.5.
            baseVoiceGain = vol * trackVol * channelVol * globalVol;

            loopCount = this.region.Count;
            // OneShot regions loop only when Count is above 1, and then only for the counted
            // wraps.
            isLooping = this.region.Loop == Instrument.LoopMode.Continuous ||
                        this.region.Loop == Instrument.LoopMode.Sustain ||
                        this.region.Loop == Instrument.LoopMode.OneShot && loopCount > 1;

            loopStart = this.region.LoopStart;
            loopEnd = this.region.LoopEnd;

            loopWidth = loopEnd - loopStart;

            phase = this.region.Start;
            end = this.region.End;

            var pan = this.region.Pan;
            Pan.ConstantPower(pan, out var leftChannelGain, out var rightChannelGain);

            var channelPan = synth.GetChannelPan(channel);
            Pan.Balance(channelPan, out var leftBalanceGain, out var rightBalanceGain);

            // The constant-power split of the region pan is multiplied by the channel balance
            // gains, giving fixed per-side gains used for every frame of this note.
            voiceGainL = baseVoiceGain * leftChannelGain * leftBalanceGain;
            voiceGainR = baseVoiceGain * rightChannelGain * rightBalanceGain;

            lfo.Initialize(5f, 0.5f);

            // For transposedNote 72, NoteCenter 60 and NoteTrack 1 the difference is 12 semitones;
            // with NoteTrack 0 the pitch ignores the played note.
            var semitonesDifference = (transposedNote - this.region.NoteCenter) * this.region.NoteTrack;
            var semitones = this.region.Transpose + this.region.Tune;
            baseIncrement = Frequency.SemitonesDouble(semitonesDifference + semitones);
            // A region recorded at 22050 Hz played on a 44100 Hz engine halves the step, so each
            // output frame reads half a source frame.
            baseIncrement *= (double)this.region.SampleRate / synth.AudioEngine.SampleRate;

            leftData = this.region.LeftData;
            rightData = this.region.RightData;

            envelopeGain = 0;
            // Starting at 127 makes the first frame bring the counter to 128, so the envelope is
            // read at once instead of holding zero gain for 128 frames.
            frameCounter = 127;


            envelope.Reset();
            // Rates are scaled by sample rate over 128 because the envelope is stepped once per
            // ControlRate frames, not once per frame.
            envelope.AttackRate = this.region.Attack * synth.AudioEngine.SampleRate / 128f;
            envelope.DecayRate = this.region.Decay * synth.AudioEngine.SampleRate / 128f;
            envelope.ReleaseRate = this.region.Release * synth.AudioEngine.SampleRate / 128f;
            envelope.SustainLevel = this.region.Sustain;
            envelope.Gate(true);


            envelopeFinished = false;
            IsActive = true;
        }


        public override void Process(float[] data, int channels, int sampleRate)
        {
            if (!IsActive)
            {
                return;
            }

            // An inaudible track deactivates the voice rather than muting it, so it stays silent
            // even if the track becomes audible again. Only two-channel buffers are rendered.
            if (!synth.GetTrackAudible(Channel))
            {
                IsActive = false;
                return;
            }

            if (channels == 2)
            {
                ProcessStereo(data, sampleRate);
            }
        }


        public override void ProcessPcm(short[] data, int dataLength, int offset, int count, int channels,
            int sampleRate)
        {
            if (!IsActive)
            {
                return;
            }

            if (!synth.GetTrackAudible(Channel))
            {
                IsActive = false;
                return;
            }

            if (channels == 2)
            {
                ProcessStereoPcm(data, dataLength, offset, count, sampleRate);
            }
        }

        private void ProcessStereo(float[] data, int sampleRate)
        {
            // Interleaved stereo, so 1024 floats give 512 frames.
            var samples = data.Length / 2;

            var channelPitchBend = synth.GetChannelPitchBend(Channel);
            // Block duration used to advance the LFO; 512 frames at 44100 Hz are about 0.0116
            // seconds. Pitch bend and modulation stay fixed for the whole block.
            var time = samples / (float)sampleRate;
            var modulation = synth.GetModulation(Channel);
            var lfoSemitones = lfo.Advance(time) * modulation;
            var semitonesAdjustment = channelPitchBend + lfoSemitones;
            var increment = baseIncrement * Frequency.SemitonesDouble(semitonesAdjustment);

            var bufferOffset = offset;
            var index = bufferOffset * 2;
            offset = 0;

            // Peak is reported once per block, from the gain at the block's start.
            synth.SetPeak(Channel, envelopeGain * baseVoiceGain);

            for (var sample = bufferOffset; sample < samples; sample++)
            {
                if (++frameCounter == ControlRate)
                {
                    // The gain moves from its current value to the new envelope value over 128
                    // frames; from 0 to 0.5 it rises by about 0.0039 per frame.
                    envelopeIncrement = (envelope.Process() - envelopeGain) / ControlRate;
                    envelopeFinished = envelope.State == Envelope.EnvelopeState.Idle;
                    frameCounter = 0;
                }

                if (envelopeFinished)
                {
                    IsActive = false;
                    break;
                }


                // Linear interpolation between neighbouring source frames; at phase 10.25 the
                // result is 0.75 of frame 10 plus 0.25 of frame 11, scaled by 1/32767 to map
                // 16-bit values to roughly -1..1.
                var index1 = (int)phase;
                var index2 = index1 + 1;
                var x2 = phase - index1;
                var x1 = 1 - x2;
                x1 /= 32767;
                x2 /= 32767;
                double left = leftData[index1] * x1 + leftData[index2] * x2;
                double right = rightData[index1] * x1 + rightData[index2] * x2;

                data[index++] += (float)left * envelopeGain * voiceGainL;
                data[index++] += (float)right * envelopeGain * voiceGainR;


                envelopeGain += envelopeIncrement;
                phase += increment;

                if (isLooping)
                {
                    if (phase >= loopEnd)
                    {
                        // The loop subtracts the loop width as many times as needed, so an
                        // increment larger than the loop still lands inside it.
                        while (phase >= loopEnd)
                        {
                            phase -= loopWidth;
                        }

                        // With Count 3 the sample wraps three times, then plays on past loopEnd
                        // until it reaches end.
                        if (loopCount > 0)
                        {
                            loopCount--;
                            if (loopCount == 0)
                            {
                                isLooping = false;
                            }
                        }
                    }
                }
                else if (phase >= end)
                {
                    IsActive = false;
                    break;
                }
            }


            // A deferred note-off is applied only after the whole block, so the release starts on
            // the next block.
            if (executeDelayedNoteOff)
            {
                NoteOff(0);
                executeDelayedNoteOff = false;
            }
        }


        /// <summary>
        ///     Stereo processes the given PCM samples from a data array
        /// </summary>
        /// <param name="data">
        ///     The array containing the PCM samples. This is handled internally as if it were interleaved
        ///     stereo, so it has a left sample next to a right sample. Therefore, when reading samples from this way it is
        ///     necessary to increment the read index by 2
        /// </param>
        /// <param name="dataLength">The total length of the PCM data</param>
        /// <param name="dataOffset">Where in the circular buffer that this data should be read from</param>
        /// <param name="dataCount">How many samples should be read starting from <paramref name="dataOffset" />. e.g. If DataOffset is 20 and DataCount is 10 then 10 samples starting at 20, wrapping to 0 if necessary</param>
        /// <param name="sampleRate">The rate the PCM should be played at</param>
        private void ProcessStereoPcm(short[] data, int dataLength, int dataOffset, int dataCount, int sampleRate)
        {
            // how many samples should be read is greater than the total length of the
            // circular buffer at this point in time? then clamp
            if (dataOffset + dataCount > dataLength)
            {
                // Reads are clamped at the buffer end; with dataLength 100, dataOffset 90 and
                // dataCount 20, dataCount becomes 10.
                dataCount -= dataOffset + dataCount - dataLength;
            }

            // if a negative or 0 value is passed then we cannot do anything, return early
            if (dataCount <= 0)
            {
                return;
            }

            // dataCount counts shorts, so frames are half of it.
            var samples = dataCount / 2;

            var channelPitchBend = synth.GetChannelPitchBend(Channel);
            var time = samples / (float)sampleRate;
            var modulation = synth.GetModulation(Channel);
            var lfoSemitones = lfo.Advance(time) * modulation;
            var semitonesAdjustment = channelPitchBend + lfoSemitones;

            var increment = baseIncrement * Frequency.SemitonesDouble(semitonesAdjustment);


            var bufferOffset = offset;
            // The write position starts at the note's start frame, shifted by dataOffset into the
            // shared PCM buffer.
            var index = bufferOffset * 2 + dataOffset;
            offset = 0;


            for (var sample = bufferOffset; sample < samples; sample++)
            {
                if (++frameCounter == ControlRate)
                {
                    envelopeIncrement = (envelope.Process() - envelopeGain) / ControlRate;
                    envelopeFinished = envelope.State == Envelope.EnvelopeState.Idle;
                    frameCounter = 0;
                }

                if (envelopeFinished)
                {
                    IsActive = false;
                    break;
                }

                var index1 = (int)phase;
                var index2 = index1 + 1;
                var x2 = phase - index1;
                var x1 = 1 - x2;
                x1 /= 32767;
                x2 /= 32767;
                double leftVoice = (leftData[index1] * x1 + leftData[index2] * x2) * envelopeGain * voiceGainL;
                double rightVoice = (rightData[index1] * x1 + rightData[index2] * x2) * envelopeGain * voiceGainR;

                // The existing PCM is converted to float, the voice is added and the sum is
                // clamped to -1..1 before being written back; 0.8 plus 0.5 gives 1.3, which is
                // clamped and stored as 32767.
                var outLeft = (float)data[index] / 32767;
                var outRight = (float)data[index + 1] / 32767;

                double left = outLeft + leftVoice;
                if (left < -1)
                {
                    left = -1;
                }

                if (left > 1)
                {
                    left = 1;
                }

                double right = outRight + rightVoice;
                if (right < -1)
                {
                    right = -1;
                }

                if (right > 1)
                {
                    right = 1;
                }

                data[index] = (short)(left * 32767);
                data[index + 1] = (short)(right * 32767);
                index += 2;
                envelopeGain += envelopeIncrement;
                phase += increment;

                if (isLooping)
                {
                    if (phase >= loopEnd)
                    {
                        while (phase >= loopEnd)
                        {
                            phase -= loopWidth;
                        }

                        if (loopCount > 0)
                        {
                            loopCount--;
                            if (loopCount == 0)
                            {
                                isLooping = false;
                            }
                        }
                    }
                }
                else if (phase >= end)
                {
                    IsActive = false;
                    break;
                }
            }

            if (executeDelayedNoteOff)
            {
                NoteOff(0);
                executeDelayedNoteOff = false;
            }
        }
    }
}
