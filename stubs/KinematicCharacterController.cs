// Stand-in for KinematicCharacterController, the game's character motor, not the library itself: the capsule that
// the mod resizes, and ForceUnground, which the states call before a leap.
using RoR2;
using UnityEngine;

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public CapsuleCollider Capsule;

        public void SetCapsuleDimensions(float radius, float height, float yOffset)
        {
            Capsule.radius = radius;
            Capsule.height = height;
            Capsule.center = new Vector3(0f, yOffset, 0f);
        }

        // Lifts the body off the ground
        public void ForceUnground()
        {
            // Ungrounds at once; the library adds a timer.
            GetComponent<CharacterMotor>().isGrounded = false;
        }
    }
}
