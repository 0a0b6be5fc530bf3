using System;

namespace Component_SongPlayer
{
    /// <summary>
    /// Bank and program of an instrument. Instrument files are named "bank-program Name", with a leading "d" for drum
    /// kits, e.g. "0-0 Piano" or "d127-127 Metronome".
    /// </summary>
    public readonly record struct BankProgramIndex(bool IsDrum, int Bank, int Program)
    {
        private static readonly string[] Categories =
        {
            "Piano", "Chromatic Percussion", "Organ", "Guitar", "Bass", "Strings", "Ensemble", "Brass", "Reed", "Pipe",
            "Synth Lead", "Synth Pad", "Synth Effects", "Ethnic", "Percussive", "Sound Effects"
        };

        /// <summary>
        /// A name that does not start with a bank and program gives bank and program -1, which no song asks for.
        /// </summary>
        public static BankProgramIndex Parse(string fileName)
        {
            var key = fileName.Split(' ', '.')[0];
            var isDrum = key.StartsWith("d", StringComparison.OrdinalIgnoreCase);
            var parts = key.Substring(isDrum ? 1 : 0).Split('-');
            if (parts.Length == 2 && int.TryParse(parts[0], out var bank) && int.TryParse(parts[1], out var program))
            {
                return new BankProgramIndex(isDrum, bank, program);
            }

            return new BankProgramIndex(false, -1, -1);
        }

        public string GetCategoryName()
        {
            return IsDrum ? "Drums" : Categories[Math.Clamp(Program, 0, 127) / 8];
        }
    }
}
