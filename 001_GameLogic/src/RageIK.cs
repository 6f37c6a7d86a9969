/*
 * Solves a two-bone inverse kinematics chain in the XY plane. Each frame, Update measures the
 * root-to-middle and middle-to-end lengths, gets both joint angles from Ik2D and LawOfCosines, and
 * sets the z rotation of the root and middle objects so the chain bends toward the target
 * controller. AutoSetup fills empty slots with this object and first children, then creates a
 * controller carrying a RageIkHandle that points back here.
 */
using UnityEngine;

[AddComponentMenu ( "RageTools/Rage IK" )]

[ExecuteInEditMode]
public class RageIk : MonoBehaviour
{
    public bool    On;
    public bool    AlwaysUpdate = true;
    public bool    DebugRay     = true;
    public bool    FlipBias     = false;

    public GameObject TargetController;
    public GameObject RootObject;
    public GameObject MiddleObject;
    public GameObject EndObject;

    public bool AlignRotation = false;

    /// <summary>
    /// Last seen controller pose, refreshed on every active Update; the stored position is also the
    /// point the solve aims at.
    /// </summary>
    private Vector3    _lastControllerPosition;
    private Quaternion _lastControllerRotation;
    private Vector3    _lastControllerScale;

    /// <summary>
    /// Returns degrees: [0] is the root's offset from the target direction and [1] is the middle
    /// joint's angle. Example: lengths 1 and 1 with magnitude √2 give angleTop π/4 and angleBottom
    /// 0, so the result is {-45, 90}.
    /// </summary>
    private static float[] Ik2D ( float topLength , float bottomLength , float magnitude )
    {
        // if target too close, fold leg completely
        if ( Mathf.Abs ( topLength - bottomLength ) > magnitude )
            return new[] {0, 180f};
        
        // if target out of range, return straight leg
        if ( Mathf.Abs ( topLength + bottomLength ) < magnitude )
            return new float[2];
        
        var angleTop    = LawOfCosines ( magnitude , topLength , bottomLength );
        var angleBottom = LawOfCosines ( topLength , bottomLength , magnitude );

        var anglerot = ( angleTop - Mathf.PI / 2 ) * Mathf.Rad2Deg;
        var leg      = ( angleBottom + Mathf.PI / 2 ) * Mathf.Rad2Deg;

        return new[] {anglerot, leg};
    }

    public void AutoSetup()
    {
        if ( RootObject == null )
        {
            RootObject = gameObject;
        }
        if ( MiddleObject == null )
        {
            foreach ( Transform child in transform )
            {
                MiddleObject = child.gameObject;
                break;
            }
        }

        //CANCEL SETUP if can't find child
        if ( MiddleObject == null ) return;

        var ikHandler = new GameObject ();
        ikHandler.transform.parent = transform.root;
        ikHandler.name = "_IK" + RootObject.name;

        if ( EndObject == null )
        {
            foreach ( Transform child in MiddleObject.transform )
            {
                EndObject = child.gameObject;
                break;
            }
        }

        //CANCEL SETUP if can't find child
        if ( EndObject == null ) return;
  
        // The target starts at the end bone's position, so the chain starts out already reaching
        // it.
        TargetController = CreateController ( ikHandler , EndObject , "Target" );
    }

    private GameObject CreateController ( GameObject parent , GameObject reference , string controllerName )
    {
        var controller = new GameObject ();
        controller.transform.position = reference.transform.position;
        controller.transform.parent = parent.transform;
        controller.name = controllerName;

        var handle = controller.AddComponent<RageIkHandle>();

        handle.RageIk = this;

        return controller;
    }

    public void Update()
    {
        if ( !On )
        {
            return;
        }
        

        if ( !TargetController )
        {
            return;
        }

        // The finally block runs even on the early return, so the cache always follows the
        // controller.
        try
        {
            if ( !AlwaysUpdate )
            {
                if ( TargetController.transform.position.Equals ( _lastControllerPosition ) )

                    if ( TargetController.transform.rotation.Equals ( _lastControllerRotation ) )

                        return;
            }
        }
        finally
        {
            _lastControllerPosition = TargetController.transform.position;
            _lastControllerRotation = TargetController.transform.rotation;
        }

        var root              = RootObject.transform.position;
        var targetDirection   = ( _lastControllerPosition - root ).normalized;
        var targetMagnitude   = ( _lastControllerPosition - root ).magnitude;
        var topLength         = Vector3.Distance ( RootObject.transform.position , MiddleObject.transform.position );
        var bottomLength      = Vector3.Distance ( MiddleObject.transform.position , EndObject.transform.position );
        var rotation          = Ik2D ( topLength , bottomLength , targetMagnitude );
        var updotdir          = Vector3.Dot ( targetDirection , MiddleObject.transform.up );
        // With FlipBias off, updotdir−1 is at most 0, so the sign is −1 unless the direction
        // equals the middle's up exactly (Mathf.Sign(0) is 1). With FlipBias on, the sign is +1
        // unless the direction is exactly opposite to it. This picks the side the joint bends to.
        var rotationRaw       = new Vector3 ( 0 , 0 , -rotation[0] * Mathf.Sign ( updotdir + ( FlipBias ? 1 : -1  ) ) );
        var rotationBottomRaw = new Vector3 ( 0 , 0 , -rotation[1] * Mathf.Sign ( updotdir + ( FlipBias ? 1 : -1 ) ) );
        // Atan2(x, −y) measures the target direction from world −Y. A target straight below gives
        // 0° and one to the right gives 90°.
        rotationRaw.z += Mathf.Atan2 ( targetDirection.x , targetDirection.y * -1 ) * Mathf.Rad2Deg;
        if ( RootObject.transform.parent )
        {
            // Subtracting the parent's world z angle makes the angle local to the parent.
            rotationRaw.z -= RootObject.transform.parent.eulerAngles.z;
        }
        
        // Rotating by the difference from the current local angles makes the result land on the
        // computed value instead of adding to it every frame.
        MiddleObject.transform.Rotate ( rotationBottomRaw - MiddleObject.transform.localEulerAngles );
        RootObject.transform.Rotate ( rotationRaw - RootObject.transform.localEulerAngles);

        if ( DebugRay )
        {
            RayDraw ( RootObject.transform.position , EndObject.transform.position - RootObject.transform.position );
        }

        if ( AlignRotation && TargetController != null )
        {
            // Applied after posing, so the end bone copies the controller's world rotation.
            EndObject.transform.rotation = TargetController.transform.rotation;
        }
    }

    /// <summary>
    /// Asin(x) equals π/2 − Acos(x), which is why Ik2D adds or subtracts π/2. Ik2D's range checks
    /// keep the argument within [−1, 1] whenever both lengths are nonzero.
    /// </summary>
    private static float LawOfCosines ( float a , float b , float c )
    {
        return Mathf.Asin ( ( a * a + b * b - c * c ) / ( 2 * a * b ) );
    }

    private static void RayDraw ( Vector3 p , Vector3 v )
    {
        Debug.DrawRay ( p , v , Color.green );
    }
}
