using System;
using System.Collections.Generic;

namespace Component_SongPlayer
{
    /// <summary>
    /// Loaded instruments by bank and program, filled through the loaders.
    /// </summary>
    public class InstrumentBank
    {
        private readonly Dictionary<BankProgramIndex, Instrument> instruments =
            new Dictionary<BankProgramIndex, Instrument>();

        private readonly InstrumentLoader[] loaders;

        public InstrumentBank(InstrumentLoader[] loaders)
        {
            this.loaders = loaders ?? new InstrumentLoader[0];
        }

        public bool CanLoadInstrument(BankProgramIndex index)
        {
            return instruments.ContainsKey(index) || FindLoader(index) != null;
        }

        /// <summary>
        /// Falls back to bank 0 of the same program, then to program 0 (piano, or the standard drum kit).
        /// Null when none is loaded.
        /// </summary>
        public Instrument GetInstrument(bool isDrum, int bank, int program)
        {
            Instrument instrument;
            if (instruments.TryGetValue(new BankProgramIndex(isDrum, bank, program), out instrument) ||
                instruments.TryGetValue(new BankProgramIndex(isDrum, 0, program), out instrument) ||
                instruments.TryGetValue(new BankProgramIndex(isDrum, 0, 0), out instrument))
            {
                return instrument;
            }

            return null;
        }

        /// <summary>
        /// Calls onAllDone once every instrument not loaded yet has been loaded or has failed; an index no loader
        /// can load is skipped.
        /// </summary>
        public void LoadMultipleInstruments(List<BankProgramIndex> indices, Action onAllDone)
        {
            var pending = 1;
            Action done = () =>
            {
                if (--pending == 0 && onAllDone != null)
                {
                    onAllDone();
                }
            };
            foreach (var index in indices)
            {
                var loader = instruments.ContainsKey(index) ? null : FindLoader(index);
                if (loader == null)
                {
                    continue;
                }

                pending++;
                var key = index;
                loader.Load(key, instrument =>
                {
                    if (instrument != null)
                    {
                        instruments[key] = instrument;
                    }

                    done();
                });
            }

            done();
        }

        public void RefreshLoaders()
        {
            foreach (var loader in loaders)
            {
                loader.Refresh();
            }
        }

        private InstrumentLoader FindLoader(BankProgramIndex index)
        {
            foreach (var loader in loaders)
            {
                if (loader.CanLoad(index))
                {
                    return loader;
                }
            }

            return null;
        }
    }
}
