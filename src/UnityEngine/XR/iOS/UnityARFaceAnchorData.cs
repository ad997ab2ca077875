/*
 * Mirrors the native face anchor record field for field. identifierStr turns the unmanaged
 * identifier pointer into a managed string with Marshal.PtrToStringAuto.
 */
using UnityEngine.XR.iOS;

namespace UnityEngine.XR.iOS
{
    public struct UnityARFaceAnchorData
    {
        public System.IntPtr ptrIdentifier;
        public UnityARMatrix4x4 transform;
        public UnityARFaceGeometry faceGeometry;
        public System.IntPtr blendShapes;

        public string identifierStr
        {
            get { return System.Runtime.InteropServices.Marshal.PtrToStringAuto(this.ptrIdentifier); }
        }
    }
}
