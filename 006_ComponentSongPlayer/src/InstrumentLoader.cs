using System;

namespace Component_SongPlayer
{
    /// <summary>
    ///     An interface class to load instruments
    /// </summary>
    public interface InstrumentLoader
    {
        /// <summary>
        ///     Returns whether this instrument loader can handle the given bank and program.
        /// </summary>
        /// <param name="index">Bank and program index to check against.</param>
        /// <returns>True if applicable, false otherwise.</returns>
        bool CanLoad(BankProgramIndex index);

        /// <summary>
        ///     Loads the given instrument and passes it to the callback.
        /// </summary>
        /// <param name="index">Bank and program index to load.</param>
        /// <param name="callback">Callback that receives the loaded instrument.</param>
        void Load(BankProgramIndex index, Action<Instrument> callback);

        /// <summary>
        ///     Refreshes the loader
        /// </summary>
        void Refresh();
    }
}
