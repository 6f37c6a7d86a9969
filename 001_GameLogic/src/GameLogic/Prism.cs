/*
 * Models a prism in the laser scheme. It splits one incoming beam into two output lines or, once
 * unlocked, merges two incoming beams into one. GetAllocLines creates outputs whose directions
 * come from GetFreeDirection. GetOldLines picks outputs to drop and stores their directions in
 * oldDirections so later allocations can reuse them. UpdateColors sets output colors from the
 * inputs through RGBColor.Dismix or MixColor. RotationLineBegin, RotationLineMove and
 * RotationLineEnd are meant to be called in that order to steer one output, with activeLine
 * holding that line between calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameLogic
{
    public class Prism : ShemeComponent
    {
        /// <summary>
        /// The output line being steered between RotationLineBegin and RotationLineEnd; it is null
        /// when no rotation is in progress or when the prism had no outputs at the start.
        /// </summary>
        public LaserLineLogic activeLine;
        /// <summary>
        /// Directions of removed output lines, oldest first. AddOldDirections keeps at most two of
        /// them, and GetFreeDirection tries them before computing new ones.
        /// </summary>
        Queue<Vector2> oldDirections;

        /// <summary>
        /// When true, a prism with two inputs still gets a second output fed by the first input,
        /// and GetIfLineDirectionBroken checks only the first input. It can be cleared only in
        /// GetAllocLines, on a first allocation that finds two inputs and no outputs.
        /// </summary>
        public bool isLocked = true;
        /// <summary>
        /// Stays true until the first allocation in GetAllocLines, so the unlock decision can
        /// happen only once.
        /// </summary>
        public bool firstAppearence = true;

        /// <summary>
        /// The implicit base constructor sets the position to (-1, -1), so the hash starts out
        /// computed from that point.
        /// </summary>
        public Prism( )
        {
            oldDirections = new Queue<Vector2>();
            // These repeat the field initializers, so both flags start true either way.
            isLocked = true;
            firstAppearence = true;
        }

        public override bool CanBeActiveComponent()
        {
            return true;
        }

        // Name that can be used without creating an object.
        public static string Name()
        {
            // Must match the "prism" case in ShemeFactory.GenerateEmpty and GenerateWithDirection.
            return "prism";
        }

        // Name for this component. Used in map loading.
        public override string GetName()
        {
            return Prism.Name();
        }

        public static string NameForXml()
        {
            // Short tag matched by the "p" case in ShemeFactory.GenerateEmptyFromXmlName.
            return "p";
        }

        public override string GetNameForXml()
        {
            return Prism.NameForXml();
        }

        /// <summary>
        /// Turns an editor rotation into a direction. The angle is rounded with a 45-degree step by
        /// GameMap.RoundAngle, then Vector2.up is rotated by it about the z axis; a rounded angle
        /// of 90 yields (-1, 0).
        /// </summary>
        public static Vector2 AngleToNormal( float eulerAngle )
        {
            eulerAngle = GameMap.RoundAngle( eulerAngle,
                                             45.0f );

            Vector2 normal = Vector2.up;
            Quaternion rotation =
                Quaternion.AngleAxis( eulerAngle, Vector3.forward );
            normal = rotation * normal;

            return normal;
        }

        /// <summary>
        /// Records the directions of lines about to be removed, then trims the queue from its
        /// oldest end until fewer than three remain. For example, enqueuing d1, d2, d3 and d4 into
        /// an empty queue leaves d3 and d4.
        /// </summary>
        public void AddOldDirections( List<LaserLineLogic> oldLasers )
        {
            oldLasers.ForEach( ( LaserLineLogic laserLine ) =>
                {
                    oldDirections.Enqueue( laserLine.direction );
                }
            );

            while ( oldDirections.Count >= 3  )
            {
                oldDirections.Dequeue();
            }
        }

        /*! Rotation methods. */

        public void RotationLineBegin( Vector2 startVector )
        {
            // With no outputs there is nothing to steer, so later RotationLineMove calls do
            // nothing.
            if ( outputLaserLines.Count == 0 )
            {
                activeLine = null;
                return;
            }

            if ( outputLaserLines.Count == 1 ) activeLine = outputLaserLines[ 0 ];

            // With two outputs, the one closest in angle to the drag start is chosen, and equal
            // angles pick the first. For outputs pointing right and up with startVector (1, 0.2),
            // the angles are about 11 and 79 degrees, so the right-hand line becomes active.
            if ( outputLaserLines.Count == 2 )
            {
                float angle1 =
                    Vector2.Angle( outputLaserLines[ 0 ].direction, startVector );
                float angle2 =
                    Vector2.Angle( outputLaserLines[ 1 ].direction, startVector );

                if ( angle1 > angle2 ) activeLine = outputLaserLines[ 1 ];
                else activeLine = outputLaserLines[ 0 ];
            }
        }

        /// <summary>
        /// Steers activeLine toward newDirection and returns true only when its direction actually
        /// changed. It refuses a direction that runs straight back against an incoming beam or that
        /// coincides with another output.
        /// </summary>
        public bool RotationLineMove( Vector2 newDirection )
        {
            if ( activeLine != null )
            {
                for ( int i = 0; i < inputLaserLines.Count; ++i )
                {
                    float inputAngle =
                            Vector2.Angle( inputLaserLines[ i ].direction,
                                           newDirection );
                    // An input travelling in direction d reaches the prism; a newDirection equal
                    // to -d gives 180 degrees and would send the output back along that beam.
                    if ( Mathf.Approximately( inputAngle, 180.0f ) ) return false;
                }

                for ( int i = 0; i < outputLaserLines.Count; ++i )
                {
                    // The active line is skipped here because its own direction is compared
                    // separately below.
                    if ( activeLine.Equals( outputLaserLines[ i ] ) ) continue;

                    float angle2 =
                        Vector2.Angle( outputLaserLines[ i ].direction, newDirection );

                    if ( Mathf.Approximately( angle2, 0.0f ) ) return false;
                }

                float angle =
                    Vector2.Angle( activeLine.direction, newDirection );

                // A nearly identical direction counts as no change, so the caller gets false and
                // has nothing to rebuild.
                if ( !Mathf.Approximately( angle, 0.0f ) )
                {
                    // Only the normalized vector is stored, so SetLineLength keeps producing lines
                    // of the requested length.
                    activeLine.direction = newDirection.normalized;

                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Tests a candidate for GetFreeDirection. The candidate is free unless it points back
        /// toward the source of one of the first two inputs, or matches one of the first two
        /// outputs. Inputs and outputs beyond index 1 are not checked.
        /// </summary>
        private bool IsDirectionFree( Vector2 curDirection )
        {
            curDirection = curDirection.normalized;

            if ( inputLaserLines.Count > 0 )
            {
                // Negating the input direction gives the direction from the prism back to where
                // that beam came from.
                Vector2 inputLaser1Direction = -inputLaserLines[ 0 ].direction.normalized;
                float angle =
                        Vector2.Angle( inputLaser1Direction, curDirection );
                if ( Mathf.Approximately( angle, 0 ) )
                {
                    return false;
                }
            }

            if ( inputLaserLines.Count > 1 )
            {
                Vector2 inputLaser2Direction = -inputLaserLines[ 1 ].direction.normalized;
                float angle =
                        Vector2.Angle( inputLaser2Direction, curDirection );
                if ( Mathf.Approximately( angle, 0 ) )
                {
                    return false;
                }
            }

            if ( outputLaserLines.Count > 0 )
            {
                float angle =
                    Vector2.Angle( outputLaserLines[ 0 ].direction.normalized,
                                   curDirection );
                if ( Mathf.Approximately( angle, 0.0f ) )
                {
                    return false;
                }
            }

            if ( outputLaserLines.Count > 1 )
            {
                float angle =
                    Vector2.Angle( outputLaserLines[ 1 ].direction.normalized,
                                   curDirection );
                if ( Mathf.Approximately( angle, 0.0f ) )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Ends steering; RotationLineMove returns false until RotationLineBegin picks a line
        /// again.
        /// </summary>
        public void RotationLineEnd()
        {
            activeLine = null;
        }

        /// <summary>
        /// Picks a direction for a new output line. Remembered directions come first. Next come
        /// rotations of the first input's direction when there is one input, or candidates built
        /// around the average angle of two inputs. Vector2.right is the last resort.
        /// </summary>
        public Vector2 GetFreeDirection()
        {
            // Old direction.
            if ( oldDirections.Count > 0 )
            {
                // The head of the queue is taken out; a free direction is consumed and not put
                // back.
                Vector2 newDirection = oldDirections.Dequeue();
                if ( IsDirectionFree( newDirection ) )
                {
                    return newDirection;
                }
                else
                {
                    // A blocked direction goes back to the tail, so with two remembered entries
                    // the other one is tried next and the blocked one stays for a later call.
                    oldDirections.Enqueue( newDirection );

                    // With a single remembered entry, the re-enqueued value would just be tried
                    // again, so this second try needs at least two entries.
                    if ( oldDirections.Count > 1 )
                    {
                        newDirection = oldDirections.Dequeue();
                        if ( IsDirectionFree( newDirection ) )
                        {
                            return newDirection;
                        }
                        else
                        {
                            oldDirections.Enqueue( newDirection );
                        }
                    }
                }
            }

            // Different.
            Vector2 input1Direction = Vector2.zero;
            Vector2 input2Direction = Vector2.zero;
            // Only the first two inputs are read, and a zero input2Direction selects the one-input
            // branch below. With no inputs both vectors stay zero, and that branch runs on a zero
            // vector.
            if ( inputLaserLines.Count == 1 )
                input1Direction = inputLaserLines[ 0 ].direction;
            if ( inputLaserLines.Count >= 2 )
            {
                input1Direction = inputLaserLines[ 0 ].direction;
                input2Direction = inputLaserLines[ 1 ].direction;
            }

            // Candidates are rotations of the incoming direction about the z axis, tried in a
            // fixed order: DIAGONAL_ANGLE each way, straight through, RIGHT_ANGLE each way, then
            // RIGHT_ANGLE plus DIAGONAL_ANGLE each way. The first free one is returned.
            if ( input2Direction == Vector2.zero ) /* 1 input */
            {
                Quaternion rotate =
                    Quaternion.AngleAxis( GameMap.DIAGONAL_ANGLE, Vector3.forward );
                Vector2 newDirection = rotate * input1Direction;
                if ( IsDirectionFree( newDirection ) )
                {
                    return newDirection;
                }

                rotate = Quaternion.AngleAxis( -GameMap.DIAGONAL_ANGLE, Vector3.forward );
                newDirection = rotate * input1Direction;
                if ( IsDirectionFree( newDirection ) )
                {
                    return newDirection;
                }

                // A zero rotation keeps the beam going straight through, which is free unless an
                // output already uses it.
                rotate = Quaternion.AngleAxis( 0.0f, Vector3.forward );
                newDirection = rotate * input1Direction;
                if ( IsDirectionFree( newDirection ) )
                {
                    return newDirection;
                }

                rotate = Quaternion.AngleAxis( GameMap.RIGHT_ANGLE, Vector3.forward );
                newDirection = rotate * input1Direction;
                if ( IsDirectionFree( newDirection ) )
                {
                    return newDirection;
                }

                rotate = Quaternion.AngleAxis( -GameMap.RIGHT_ANGLE, Vector3.forward );
                newDirection = rotate * input1Direction;
                if ( IsDirectionFree( newDirection ) )
                {
                    return newDirection;
                }

                rotate =
                    Quaternion.AngleAxis( GameMap.RIGHT_ANGLE + GameMap.DIAGONAL_ANGLE,
                                          Vector3.forward );
                newDirection = rotate * input1Direction;
                if ( IsDirectionFree( newDirection ) )
                {
                    return newDirection;
                }

                rotate = Quaternion.AngleAxis(
                         -( GameMap.RIGHT_ANGLE + GameMap.DIAGONAL_ANGLE ),
                         Vector3.forward );
                newDirection = rotate * input1Direction;
                if ( IsDirectionFree( newDirection ) )
                {
                    return newDirection;
                }
            }
            else if ( input2Direction != Vector2.zero ) /* 2 inputs? */
            {
                // These are the angles of the two reversed inputs, the directions back toward each
                // source, measured from Vector2.up by GameMap.AngleInZAxis.
                float angle1 = GameMap.AngleInZAxis ( Vector2.up, -input1Direction );
                float angle2 = GameMap.AngleInZAxis ( Vector2.up, -input2Direction );

                // Round middle angle.
                float prismInd =
                    GameMap.RoundAngle( ( angle1 + angle2 ) / 2.0f,
                                        GameMap.DIAGONAL_ANGLE );

                // prismInd is the average of the two angles, rounded with a DIAGONAL_ANGLE step;
                // the first candidate is up rotated about Vector3.back by it.
                Quaternion shootDirection =
                    Quaternion.AngleAxis( prismInd, Vector3.back );
                Vector2 newDirection = shootDirection * Vector2.up;

                angle1 = Vector2.Angle( newDirection, -input1Direction );
                angle2 = Vector2.Angle( newDirection, -input2Direction );
                // A candidate within RIGHT_ANGLE of either reversed input, bound included, faces a
                // beam's source side. It is therefore turned by STRAIGHT_ANGLE to point away
                // before the free check.
                if ( angle1 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle1, GameMap.RIGHT_ANGLE ) ||
                     angle2 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle2, GameMap.RIGHT_ANGLE ) )
                {
                    Quaternion backRotation =
                        Quaternion.AngleAxis( GameMap.STRAIGHT_ANGLE, Vector3.back );
                    newDirection = backRotation * newDirection;
                }

                if ( IsDirectionFree( newDirection ) ) return newDirection;

                // The remaining tries repeat the same steps with prismInd shifted by
                // DIAGONAL_ANGLE, RIGHT_ANGLE, their sum, STRAIGHT_ANGLE, STRAIGHT_ANGLE plus
                // DIAGONAL_ANGLE, RIGHT_ANGLE plus STRAIGHT_ANGLE, and the sum of all three. Each
                // candidate is flipped by the same rule.
                shootDirection =
                    Quaternion.AngleAxis( prismInd + GameMap.DIAGONAL_ANGLE,
                                          Vector3.back );
                newDirection = shootDirection * Vector2.up;

                angle1 = Vector2.Angle( newDirection, -input1Direction );
                angle2 = Vector2.Angle( newDirection, -input2Direction );
                if ( angle1 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle1, GameMap.RIGHT_ANGLE ) ||
                     angle2 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle2, GameMap.RIGHT_ANGLE ) )
                {
                    Quaternion backRotation =
                        Quaternion.AngleAxis( GameMap.STRAIGHT_ANGLE, Vector3.back );
                    newDirection = backRotation * newDirection;
                }

                if ( IsDirectionFree( newDirection ) ) return newDirection;

                shootDirection =
                    Quaternion.AngleAxis( prismInd + GameMap.RIGHT_ANGLE,
                                          Vector3.back );
                newDirection = shootDirection * Vector2.up;

                angle1 = Vector2.Angle( newDirection, -input1Direction );
                angle2 = Vector2.Angle( newDirection, -input2Direction );
                if ( angle1 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle1, GameMap.RIGHT_ANGLE ) ||
                     angle2 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle2, GameMap.RIGHT_ANGLE ) )
                {
                    Quaternion backRotation =
                        Quaternion.AngleAxis( GameMap.STRAIGHT_ANGLE, Vector3.back );
                    newDirection = backRotation * newDirection;
                }

                if ( IsDirectionFree( newDirection ) ) return newDirection;

                shootDirection =
                    Quaternion.AngleAxis(
                            prismInd + GameMap.RIGHT_ANGLE + GameMap.DIAGONAL_ANGLE,
                            Vector3.back );
                newDirection = shootDirection * Vector2.up;

                angle1 = Vector2.Angle( newDirection, -input1Direction );
                angle2 = Vector2.Angle( newDirection, -input2Direction );
                if ( angle1 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle1, GameMap.RIGHT_ANGLE ) ||
                     angle2 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle2, GameMap.RIGHT_ANGLE ) )
                {
                    Quaternion backRotation =
                        Quaternion.AngleAxis( GameMap.STRAIGHT_ANGLE, Vector3.back );
                    newDirection = backRotation * newDirection;
                }

                if ( IsDirectionFree( newDirection ) ) return newDirection;

                shootDirection =
                    Quaternion.AngleAxis( prismInd + GameMap.STRAIGHT_ANGLE,
                                          Vector3.back );
                newDirection = shootDirection * Vector2.up;

                angle1 = Vector2.Angle( newDirection, -input1Direction );
                angle2 = Vector2.Angle( newDirection, -input2Direction );
                if ( angle1 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle1, GameMap.RIGHT_ANGLE ) ||
                     angle2 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle2, GameMap.RIGHT_ANGLE ) )
                {
                    Quaternion backRotation =
                        Quaternion.AngleAxis( GameMap.STRAIGHT_ANGLE, Vector3.back );
                    newDirection = backRotation * newDirection;
                }

                if ( IsDirectionFree( newDirection ) )
                    return newDirection;

                shootDirection =
                    Quaternion.AngleAxis( prismInd +
                                          GameMap.STRAIGHT_ANGLE +
                                          GameMap.DIAGONAL_ANGLE,
                                          Vector3.back );
                newDirection = shootDirection * Vector2.up;

                angle1 = Vector2.Angle( newDirection, -input1Direction );
                angle2 = Vector2.Angle( newDirection, -input2Direction );
                if ( angle1 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle1, GameMap.RIGHT_ANGLE ) ||
                     angle2 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle2, GameMap.RIGHT_ANGLE ) )
                {
                    Quaternion backRotation =
                        Quaternion.AngleAxis( GameMap.STRAIGHT_ANGLE, Vector3.back );
                    newDirection = backRotation * newDirection;
                }

                if ( IsDirectionFree( newDirection ) )
                    return newDirection;

                shootDirection =
                    Quaternion.AngleAxis( prismInd +
                                          GameMap.RIGHT_ANGLE +
                                          GameMap.STRAIGHT_ANGLE,
                                          Vector3.back );
                newDirection = shootDirection * Vector2.up;

                angle1 = Vector2.Angle( newDirection, -input1Direction );
                angle2 = Vector2.Angle( newDirection, -input2Direction );
                if ( angle1 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle1, GameMap.RIGHT_ANGLE ) ||
                     angle2 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle2, GameMap.RIGHT_ANGLE ) )
                {
                    Quaternion backRotation =
                        Quaternion.AngleAxis( GameMap.STRAIGHT_ANGLE, Vector3.back );
                    newDirection = backRotation * newDirection;
                }

                if ( IsDirectionFree( newDirection ) )
                    return newDirection;

                shootDirection =
                    Quaternion.AngleAxis( prismInd +
                                          GameMap.RIGHT_ANGLE +
                                          GameMap.STRAIGHT_ANGLE +
                                          GameMap.DIAGONAL_ANGLE,
                                          Vector3.back );
                newDirection = shootDirection * Vector2.up;

                angle1 = Vector2.Angle( newDirection, -input1Direction );
                angle2 = Vector2.Angle( newDirection, -input2Direction );
                if ( angle1 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle1, GameMap.RIGHT_ANGLE ) ||
                     angle2 < GameMap.RIGHT_ANGLE ||
                     Mathf.Approximately( angle2, GameMap.RIGHT_ANGLE ) )
                {
                    Quaternion backRotation =
                        Quaternion.AngleAxis( GameMap.STRAIGHT_ANGLE, Vector3.back );
                    newDirection = backRotation * newDirection;
                }

                if ( IsDirectionFree( newDirection ) ) return newDirection;
            }

            // Reached when no candidate above was free.
            return Vector2.right;
        }

        /* Oddly named. */
        public List<LaserLineLogic> GetIfLineDirectionBroken()
        {
            // Collects output lines that point back toward an input's source, that is, whose
            // direction equals a reversed input direction. With one input, or on a locked prism,
            // only the first input is checked; an unlocked prism with two or more inputs checks
            // the first two. With no inputs the list stays empty.
            List<LaserLineLogic> returnLines = new List<LaserLineLogic>();
            if ( inputLaserLines.Count == 1 ||
                 ( inputLaserLines.Count > 1 && isLocked ) )
            {
                for ( int i = 0; i < outputLaserLines.Count; ++i )
                {
                    float angle =
                        Vector2.Angle( -inputLaserLines[ 0 ].direction,
                                       outputLaserLines[ i ].direction );

                    if ( Mathf.Approximately( angle, 0.0f ) || Mathf.Approximately( angle, 360.0f ) )
                        returnLines.Add( outputLaserLines[ i ] );
                }
            }
            else if ( inputLaserLines.Count >= 2 )
            {
                for ( int i = 0; i < outputLaserLines.Count; ++i )
                {
                    float angle =
                        Vector2.Angle( -inputLaserLines[ 0 ].direction,
                                        outputLaserLines[ i ].direction );

                    if ( Mathf.Approximately( angle, 0.0f ) ||
                         Mathf.Approximately( angle, 360.0f ) )
                        returnLines.Add( outputLaserLines[ i ] );

                    angle =
                        Vector2.Angle( -inputLaserLines[ 1 ].direction,
                                        outputLaserLines[ i ].direction );

                    if ( Mathf.Approximately( angle, 0.0f ) ||
                         Mathf.Approximately( angle, 360.0f ) )
                        returnLines.Add( outputLaserLines[ i ] );
                }
            }
            
            return returnLines;
        }

        /// <summary>
        /// Returns newly created output lines for the caller to connect, or null when nothing was
        /// created. A one-input prism is filled up to two outputs. With two or more inputs, a mixed
        /// output is created first, and a locked prism also gets a second output fed by the first
        /// input.
        /// </summary>
        public override List<LaserLineLogic> GetAllocLines()
        {
            if ( inputLaserLines.Count == 0 )
            {
                // No input lines. Call parent.
                return base.GetAllocLines();
            }

            if ( inputLaserLines.Count == 1 )
            {
                // One input. Prism is locked.
                if ( outputLaserLines.Count >= 2 )
                {
                    // Already allocated.
                    return null;
                }
                else
                {
                    List<LaserLineLogic> allocatedList = new List<LaserLineLogic>();
                    // Each new line joins outputLaserLines before the next GetFreeDirection call,
                    // so IsDirectionFree sees it and the two outputs get different directions. If
                    // one output already exists, only one line is added.
                    while ( outputLaserLines.Count < 2 )
                    {
                        // Allocate outputLine.
                        LaserLineLogic outputLine =
                                new LaserLineLogic( this,
                                                    GetFreeDirection() );

                        // Prism hashCode.
                        outputLine.AddHashCode( hash );
                        // First input hashCode.
                        outputLine.AddRangeHashCodes( inputLaserLines[ 0 ].GetHashCodes() );

                        // Every output carries the prism's hash followed by the input's codes;
                        // DisconnectInputLine and GetOldLines later rely on these codes.
                        allocatedList.Add( outputLine );
                        outputLaserLines.Add( outputLine );
                    }

                    // A prism whose first allocation had one input stays locked, since the unlock
                    // step below can no longer run.
                    firstAppearence = false;
                    return allocatedList;
                }
            }

            if ( inputLaserLines.Count >= 2 &&
                 outputLaserLines.Count < 2 )
            {
                List<LaserLineLogic> allocatedList = new List<LaserLineLogic>();
                bool isAnyLineAdded = false;

                if ( outputLaserLines.Count == 0 )
                {
                    // Unlocking happens only on the very first allocation, when the prism already
                    // had two inputs before it ever had outputs.
                    if ( firstAppearence == true )
                    {
                        isLocked = false;
                        firstAppearence = false;
                    }

                    LaserLineLogic outputLine =
                                new LaserLineLogic( this,
                                                    GetFreeDirection() );

                    // The mixed output inherits codes from both inputs, so disconnecting either
                    // input strips that input's codes from it.
                    outputLine.AddHashCode( hash );
                    outputLine.AddRangeHashCodes( inputLaserLines[ 0 ].GetHashCodes() );
                    outputLine.AddRangeHashCodes( inputLaserLines[ 1 ].GetHashCodes() );

                    allocatedList.Add( outputLine );
                    outputLaserLines.Add( outputLine );

                    isAnyLineAdded = true;
                }

                // On a locked prism with two inputs and no outputs, this block and the one above
                // both run in the same call. The result is a mixed line plus a line carrying only
                // the first input's codes, and UpdateColors then splits the first input's color
                // across them.
                if ( isLocked && outputLaserLines.Count == 1 )
                {
                    // Only for locked prism.

                    LaserLineLogic outputLine =
                                new LaserLineLogic( this,
                                                    GetFreeDirection() );

                    outputLine.AddHashCode( hash );
                    outputLine.AddRangeHashCodes( inputLaserLines[ 0 ].GetHashCodes() );

                    allocatedList.Add( outputLine );
                    outputLaserLines.Add( outputLine );

                    isAnyLineAdded = true;
                }

                // Nothing is added when an unlocked prism already has its single output; the base
                // then returns null.
                if ( isAnyLineAdded )
                {
                    return allocatedList;
                }
            }
            
            // Reached when two or more inputs already have two or more outputs, or when nothing
            // was added; the base returns null.
            return base.GetAllocLines();
        }

        /// <summary>
        /// Returns the output lines the caller should remove, storing their directions first for
        /// reuse by GetFreeDirection. A null or empty result means nothing is removed.
        /// </summary>
        public override List<LaserLineLogic> GetOldLines()
        {
            if ( inputLaserLines.Count == 0 )
            {
                // Without inputs the prism cannot emit, so every output is dropped.
                AddOldDirections( outputLaserLines );

                return outputLaserLines;
            }
            else if ( inputLaserLines.Count == 1 )
            {
                // One input supports two outputs, so any output beyond the first two is extra.
                if ( outputLaserLines.Count > 2 )
                {
                    AddOldDirections(
                        outputLaserLines.GetRange( 2, outputLaserLines.Count - 2 ) );

                    return outputLaserLines.GetRange( 2,
                                                      outputLaserLines.Count - 2 );
                }
                else if ( outputLaserLines.Count == 2 )
                {
                    // Input enough for this prism to work but direction
                    // of the output rays are changed.
                    // !!!PrismLockInput2 is guranteed to be false.
                    // In lock state direction is changed so all
                    // directions are computed.

                    // Get line that was broken.
                    List<LaserLineLogic> oldDirectionLines =
                            GetIfLineDirectionBroken();
                    // Add directions line.
                    AddOldDirections( oldDirectionLines );

                    return oldDirectionLines;
                }
            }
            else if ( inputLaserLines.Count >= 2 )
            {
                if ( isLocked )
                {
                    // A locked prism with two inputs checks only the first input for outputs
                    // pointing back at it, and also drops every output past the first two.
                    if ( outputLaserLines.Count >= 2 )
                    {
                        // Then remove all mismatched.
                        // Mismatched are all lines connected to input 2.
                        List<LaserLineLogic> oldDirectionLines =
                                GetIfLineDirectionBroken();

                        // Add all non broken lines. Because input2 line
                        // can be connected to prism's output lines.
                        if ( outputLaserLines.Count > 2 )
                        {
                            oldDirectionLines.AddRange(
                                    outputLaserLines.GetRange( 2,
                                                               outputLaserLines.Count - 2 ) );
                        }

                        // Add directions.
                        AddOldDirections( oldDirectionLines );

                        return oldDirectionLines;
                    }
                }
                else if ( outputLaserLines.Count > 1 )
                {
                    // Check if rays owned by the prism but are from first
                    // input. Normally only second input line must contain
                    // the prism.

                    // Collect lines.
                    List<LaserLineLogic> firstInputMismatchedLines =
                        inputLaserLines.FindAll(
                             ( LaserLineLogic obj ) =>
                             {
                                // A line carrying this prism's hash can have reached the prism
                                // from one of its own outputs. Each output created here holds the
                                // prism hash, and Mirror copies its input's codes forward.
                                return !obj.GetHashCodes().Contains( hash );
                             }
                        );

                    // If all input lines are from first input. First input
                    // contains the prism.
                    if ( firstInputMismatchedLines.Count == inputLaserLines.Count )
                    {
                        // When no input carries the prism hash, the outputs pointing back at a
                        // source are removed together with every output after the first, so at
                        // most the first output survives.
                        List<LaserLineLogic> oldDirectionLines =
                                GetIfLineDirectionBroken();

                        // Also must remove not broken output lines.
                        // Not broken. Cannot have length more than 1.
                        oldDirectionLines.AddRange(
                            outputLaserLines.GetRange(
                                1, outputLaserLines.Count - 1 )
                        );

                        // Add directions.
                        AddOldDirections( oldDirectionLines );

                        return oldDirectionLines;
                    }
                }
            }
            
            // All other cases keep every output, since the base returns null.
            return base.GetOldLines();
        }

        public override void UpdateComponents()
        {
            // Adds nothing to the base, which is an empty callback in ShemeComponent.
            base.UpdateComponents();
        }

        /// <summary>
        /// Returns true when any output color changed; otherwise the result comes from the base,
        /// which returns false.
        /// </summary>
        public override bool UpdateColors()
        {
            if ( outputLaserLines.Count == 2 ) // Divider. Color deviding.
            {
                // With two outputs, the first input's color is split by RGBColor.Dismix, and its
                // first two results go to outputs 0 and 1 in that order.
                List<RGBColor> dismixedColors = RGBColor.Dismix( inputLaserLines[ 0 ].color );

                if ( outputLaserLines[ 0 ].color != dismixedColors[ 0 ] ||
                     outputLaserLines[ 1 ].color != dismixedColors[ 1] )
                {
                    outputLaserLines[ 0 ].color = dismixedColors[ 0 ];
                    outputLaserLines[ 1 ].color = dismixedColors[ 1 ];

                    return true;
                }
            }
            else if ( outputLaserLines.Count == 1 ) // All other prism cases. Color mixing.
            {
                // With one output, the first two inputs' colors are mixed, so this path needs at
                // least two input lines.
                RGBColor mixedColor =
                    RGBColor.MixColor( inputLaserLines[ 0 ].color,
                                        inputLaserLines[ 1 ].color );

                // Assigning only on a change means a true result reports a real update.
                if ( mixedColor != outputLaserLines[ 0 ].color )
                {
                    outputLaserLines[ 0 ].color = mixedColor;

                    return true;
                }
            }

            return base.UpdateColors();
        }

        /// <summary>
        /// Disconnect input laser. 
        /// </summary>
        /// <param name="line"> Input block's line. </param>
        public override void DisconnectInputLine( LaserLineLogic line )
        {
            // Strips the disconnected line's codes from every output. List.Remove drops one
            // occurrence per code, so an output holding [P, a, b] keeps [P, b] when the line holds
            // [a]. The prism's own hash P stays unless the line also carries it.
            for ( int i = 0; i < outputLaserLines.Count; ++i )
            {
                outputLaserLines[ i ].RemoveRangeHashCode( line.GetHashCodes() );
            }
        }

        public override List<LaserLineLogic> GetAllOutputLaserLineForRemove()
        {
            // Directions are saved before every output is handed back for removal, so later
            // allocations can reuse them.
            AddOldDirections( outputLaserLines );

            return outputLaserLines;
        }
    }
}
