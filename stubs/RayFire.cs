// Stand-in for the RayFire demolition plug-in: a plain stand-in, its physics of fragments is not rebuilt.
using UnityEngine;

namespace RayFire
{
    public class RayfireBomb : MonoBehaviour
    {
        public void Explode() { }
    }

    public class RayfireRigidRoot : MonoBehaviour
    {
        public void Initialize() { }
        public void ResetRigidRoot() { }
    }
}
