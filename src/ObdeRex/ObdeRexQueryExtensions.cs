using UnityEngine;

namespace ObdeRex
{
    public static class ObdeRexQueryExtensions
    {
        /// <summary>
        /// Returns the editor's placeholder extension in the editor, where AndroidJavaClass calls
        /// are not available, and the Android extension elsewhere.
        /// </summary>
        public static IObdeRexQueryExtension CreateExtension()
        {
		    return Application.isEditor ? (IObdeRexQueryExtension) new ObdeRexQueryExtensionEditor() : new ObdeRexQueryExtensionAndroid();
        }
    }
}
