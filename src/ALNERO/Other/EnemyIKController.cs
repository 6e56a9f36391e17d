/*
 * Drives an enemy's hand IK so that a hand can lunge at a target and snap back. Kick picks the
 * hand on the target's side, tweens that hand's handle out and back with LeanTween, and raises the
 * matching kick flag. OnAnimatorIK reads the flags each IK pass and pins the hand to its handle at
 * full weight. When the tween completes, the handle is reset and the flag is cleared, so the pose
 * goes back to the animation. Start must cache the handles' rest positions before any Kick.
 */
using UnityEngine;

namespace ALNERO.Other{
[RequireComponent(typeof(Animator))]
public class EnemyIKController : MonoBehaviour
{
    protected Animator _animator;

    public bool IKActive = false;
    public Transform LeftHandHandle = null;
	public Transform RightHandHandle = null;

    /// <summary>
    /// Rest local positions of the handles, captured in Start and restored after every kick.
    /// </summary>
    private Vector3 _initLeftHandleLocalPos = Vector3.zero;
    private Vector3 _initRightHandleLocalPos = Vector3.zero;

    /// <summary>
    /// Set by Kick and cleared by the tween's completion callback; OnAnimatorIK reads them to
    /// decide which hand follows its handle.
    /// </summary>
    private bool _leftKick=false;
    private bool _rightKick = false;

    void Start () 
    {
        _animator = GetComponent<Animator>();

        // Requires both handles to be assigned; these values are taken before any tween can move
        // them.
        _initLeftHandleLocalPos = LeftHandHandle.localPosition;
        _initRightHandleLocalPos = RightHandHandle.localPosition;

        _leftKick = false;
        _rightKick = false;
    }

    void OnEnable()
    {
        // Clears the kick flags each time the component is enabled, so the hands are not left
        // pinned to their handles.
        _leftKick = _rightKick = false;
    }
    
    /// <summary>
    /// Unity calls this during the IK pass of an Animator layer that has IK enabled. A weight of 1
    /// fully overrides the animated hand, and a weight of 0 gives it back to the animation.
    /// </summary>
    void OnAnimatorIK(int layerIndex)
    {        
		if(_animator) 
        {
            if (IKActive)
            {
                if (_leftKick)
                {
                    _animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
                    _animator.SetIKPosition(AvatarIKGoal.LeftHand, LeftHandHandle.position);

                    _animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);
                    _animator.SetIKRotation(AvatarIKGoal.LeftHand, LeftHandHandle.rotation);
                }
                else
                {
                    _animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0);
                    _animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 0);
                }
                if(_rightKick)
                {
                    _animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
                    _animator.SetIKPosition(AvatarIKGoal.RightHand, RightHandHandle.position);

                    _animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);
                    _animator.SetIKRotation(AvatarIKGoal.RightHand, RightHandHandle.rotation);
                }
                else
                {
                    _animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0);
                    _animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0);
                }
                
            }
            else
            {
                _animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0);
                _animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0);

                _animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0);
                _animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 0);
            }    
        }
    }
    
    public bool Kick(Transform unit)
    {
        // The target point is 1.5 units above the unit's pivot, expressed in this enemy's local
        // space. Example: a local x of -0.3 falls on the left side, so the left hand is used.
        Vector3 pos = transform.InverseTransformPoint(unit.position + new Vector3(0f, 1.5f, 0f));
        Transform usedHandle = RightHandHandle;
        if (pos.x < 0f)
        {
            usedHandle = LeftHandHandle;
            _leftKick = true;
        }
        else
        {
            _rightKick = true;
        }

        // Only one kick per hand at a time. A hand that is still tweening rejects the call, and
        // the method returns false.
        if (LeanTween.isTweening(usedHandle.gameObject))
        {
            return false;
        }

        Vector3 initLocalPos = usedHandle == LeftHandHandle ? _initLeftHandleLocalPos : _initRightHandleLocalPos;

        // Ping-pong with one loop moves the handle to the target and back, 0.25 s for each leg,
        // easing in with a quintic curve.
        LeanTween.moveLocal(usedHandle.gameObject, pos, 0.25f).setLoopPingPong(1).setEaseInQuint().
        setOnComplete(delegate ()
        {
            // Snaps the handle back to its exact cached rest position and clears that hand's flag,
            // which releases the IK.
            usedHandle.localPosition = initLocalPos;
            if(usedHandle==LeftHandHandle)
            {
                _leftKick = false;
            }
            else
            {
                _rightKick = false;
            }            
        });

        return true;
    }

    /// <summary>
    /// Stops both handle tweens, so no further kick motion runs on this enemy.
    /// </summary>
    public void OnDied()
    {
        LeanTween.cancel(LeftHandHandle.gameObject);
        LeanTween.cancel(RightHandHandle.gameObject);
    }
}}
