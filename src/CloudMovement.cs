/*
 * Sets the parameters of a cloud's Animator, which carries out the actual motion. StartMovement
 * pulls a pattern and speed from the DifficultyManager and flips the speed's sign at random, while
 * ResetMovement sets both to zero. The values reach the animator only when the object is active in
 * the hierarchy.
 */
using UnityEngine;

public class CloudMovement : MonoBehaviour
{
    private int _MovementType;
    private float _SpeedFactor;
    private float _Offset;
    private bool _isFirstSet;
    private Animator _myAnimator;


    void Awake()
    {
        _myAnimator = GetComponent<Animator>();
    }

    #region Movement 

    public void StartMovement(bool isFirstSet)
    {
        _MovementType = GameManager.Instance.DifficultyManager.RandomMovementPattern();
        _SpeedFactor =  GameManager.Instance.DifficultyManager.DifficultySpeed();
        _isFirstSet = isFirstSet;
        _SpeedFactor = RandomizeDirection(_SpeedFactor);
        RandomizeAnimationOffset(0f, 0.4f);
        _Movement();
    }

    public void ResetMovement()
    {
        _MovementType = 0;
        _SpeedFactor = 0;
        _isFirstSet = true;
        _Movement();
    }

    private void _Movement()
    {
        if (this.gameObject.activeInHierarchy)
        {
            _myAnimator.SetFloat("SpeedMultiplier", _SpeedFactor);
            _myAnimator.SetInteger("MovePattern", _MovementType);
        }
        if (!_isFirstSet)
        {

        }
    }


    private void RandomizeAnimationOffset(float min, float max)
    {
        _Offset = Random.Range(min, max);
    }  

    private float RandomizeDirection(float Speed)
    {
        // random number 1 or 2 
        int randomInt = Random.Range(1, 3);

        //if random number is 2 then factor is -1
        if (randomInt % 2 == 0)
        {
            randomInt = -1;
        }
        else
        {
            randomInt = 1;
        }

        // Integer Random.Range excludes its upper bound, so the roll is 1 or 2, giving an even
        // chance of keeping or reversing direction; a speed of 3 becomes 3 or -3.
        return randomInt * Speed;
    }
    #endregion

}
