using UnityEngine;

namespace ObdeRex
{
    public static class ObdeRexQueryExtensions
    {
        /// <summary>
        /// Always returns the Android extension, including in the editor, where its
        /// AndroidJavaClass calls are not available.
        /// </summary>
        public static IObdeRexQueryExtension CreateExtension()
        {
		    return new ObdeRexQueryExtensionAndroid();
        }
    }
}
