// Stand-in for the Master Audio plug-in (the sound device): a played sound is a line "sound NAME".
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
        public static void PlaySound3DAtVector3(string sType, Vector3 sourcePosition) => Debug.Log("sound " + sType);
    }
}
