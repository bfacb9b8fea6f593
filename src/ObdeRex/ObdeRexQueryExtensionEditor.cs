/*
 * Answers device queries inside the Unity editor with fixed strings and a generation of -1, so no
 * Java calls are made.
 */
using UnityEngine;

namespace ObdeRex
{
    public class ObdeRexQueryExtensionEditor : IObdeRexQueryExtension
    {
        public int	GetDeviceGeneration()
		{
			return -1;
		}

		public string GetDeviceType()
		{
			return "unity-editor-device-type";
		}

		public string GetOsVersion()
		{
			return "unity-editor-os-version";
		}

		public string GetVendorId()
		{
			return  "unity-editor-vendor-id";
		}
    }
}
