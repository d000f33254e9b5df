/*
 * Runs once to fit a parked car's body and wheel materials to the quality setting and to randomize
 * its wheels, then removes itself, leaving the car in the scene. Quality 2 pairs the high body
 * with medium wheels, and unknown values fall back to low.
 */
using UnityEngine;

public class NpcStaticController : MonoBehaviour
{
    /// <summary>
    /// Wheel objects set in the Inspector, their materials per quality, and options for random roll
    /// and steer.
    /// </summary>
    [System.Serializable]
    public class mWheels
    {
        public enum RndSteerDir { Auto, Randomize, Left, Right }
        public bool RndFwdRotation;   
        public bool RndSteerAngle;
        public RndSteerDir rndSteerDir;
        public Material MatLow;
        public Material MatMedium;
        public Material MatHigh;
        public GameObject FrontLeft;
        public GameObject FrontRight;
        public GameObject RearLeft;
        public GameObject RearRight;
    }

    public Material BodyMatLow;
    public Material BodyMatMedium;
    public Material BodyMatHigh;
    public Texture HighColor;
    public mWheels wheels;

    void Start()
    {
        var body = transform.FindChild("Body");

        switch(GlobalInit.Setting.Quality)
        {
            case 0: //low
                body.renderer.material = BodyMatLow;
                wheels.FrontLeft.renderer.material = wheels.MatLow;
                wheels.FrontRight.renderer.material = wheels.RearLeft.renderer.material = wheels.RearRight.renderer.material = wheels.MatLow;
            break;
            case 1: //medium
                body.renderer.material = BodyMatMedium;
                wheels.FrontLeft.renderer.material = wheels.MatMedium;
                wheels.FrontRight.renderer.material = wheels.RearLeft.renderer.material = wheels.RearRight.renderer.material = wheels.MatMedium;
            break;
            case 2: //hi
                // Assigning renderer.material gives this body its own material instance, so
                // setting the texture next leaves other users of BodyMatHigh untouched.
                body.renderer.material = BodyMatHigh;
                body.renderer.material.mainTexture = HighColor;
                wheels.FrontLeft.renderer.material = wheels.MatMedium;
                wheels.FrontRight.renderer.material = wheels.RearLeft.renderer.material = wheels.RearRight.renderer.material = wheels.MatMedium;
            break;
            case 3: //hi
                body.renderer.material = BodyMatHigh;
                body.renderer.material.mainTexture = HighColor;
                wheels.FrontLeft.renderer.material = wheels.MatHigh;
                wheels.FrontRight.renderer.material = wheels.RearLeft.renderer.material = wheels.RearRight.renderer.material = wheels.MatHigh;
            break;
            default: //low
                body.renderer.material = BodyMatLow;
                wheels.FrontLeft.renderer.material = wheels.MatLow;
                wheels.FrontRight.renderer.material = wheels.RearLeft.renderer.material = wheels.RearRight.renderer.material = wheels.MatLow;
            break;
        }

        if(wheels.RndFwdRotation)
        {
            // Each wheel gets an independent random roll about its axle, from 0 to 359 degrees.
            wheels.FrontLeft.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 359f), Vector3.left);
            wheels.FrontRight.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 359f), Vector3.left);
            wheels.RearLeft.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 359f), Vector3.left);
            wheels.RearRight.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 359f), Vector3.left);
        }

        if(wheels.RndSteerAngle)
        {
            var minRot = 0f;
            var maxRot = 0f;

            // Auto reads the y component of the rotation quaternion, not an Euler angle: any
            // positive value picks a steer between 0 and 23 degrees, otherwise between 0 and -23.
            // A car yawed 90 degrees has y of about 0.71, so it gets 0 to 23.
            if(wheels.rndSteerDir == mWheels.RndSteerDir.Auto)
            {
                maxRot = transform.rotation.y > 0f ? 23f : -23f;
                minRot = 0f;
            }

            if(wheels.rndSteerDir == mWheels.RndSteerDir.Randomize)
            {
                maxRot = 23f;
                minRot = -23f;
            }

            if(wheels.rndSteerDir == mWheels.RndSteerDir.Left || wheels.rndSteerDir == mWheels.RndSteerDir.Right)
            {
                maxRot = wheels.rndSteerDir == mWheels.RndSteerDir.Left ? -23f : 23f;
                minRot = 0f;
            }

            // Both front wheels get the same angle. Because the rotation is assigned rather than
            // combined, it replaces any roll set above on those two wheels.
            var steerValue = UnityEngine.Random.Range(minRot, maxRot);
            wheels.FrontLeft.transform.localRotation = Quaternion.AngleAxis(steerValue, Vector3.up);
            wheels.FrontRight.transform.localRotation = Quaternion.AngleAxis(steerValue, Vector3.up);
        }

        // Removes only this component, so the setup runs once while the car stays in the scene.
        Destroy(this);
    }

}
