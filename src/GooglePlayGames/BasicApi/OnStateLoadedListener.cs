using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Slot-based saved state. One slot number ties a load or save to its callbacks.
    /// OnStateConflict gets both the device copy and the cloud copy and returns the data to keep.
    /// </summary>
    public interface OnStateLoadedListener
    {
        /// <summary>
        /// Callback to be invoked when a state is done loading from the server.
        /// </summary>
        /// <param name='success'>
        /// If set to <c>true</c> the operation was successful.
        /// </param>
        /// <param name='slot'>
        /// The slot number used to load the state.
        /// </param>
        /// <param name='data'>
        /// The actual saved data.
        /// </param>
        void OnStateLoaded(bool success, int slot, byte[] data);

        /// <summary>
        /// Callback to be invoked when there is a conflict between data saved on the
        /// device and data saved in cloud.
        /// </summary>
        /// <param name='slot'>
        /// The slot number used to load and save the state.
        /// </param>
        /// <param name='localData'>
        /// Local data.
        /// </param>
        /// <param name='serverData'>
        /// Actual saved data.
        /// </param>
        /// <returns>
        /// The resolved data.
        /// </returns>
        byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData);

        /// <summary>
        /// Callback to be invoked when a save is complete.
        /// </summary>
        /// <param name='success'>
        /// If set to <c>true</c> the operation was successful.
        /// </param>
        /// <param name='slot'>
        /// The slot number used to load and save the state.
        /// </param>
        void OnStateSaved(bool success, int slot);
    }
}
