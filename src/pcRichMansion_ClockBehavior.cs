/*
 * One of two linked clocks in a puzzle. While it is sucked, ApplySuck winds its hands forward,
 * plays ticks and checks whether the minute value sits near the top of the dial. When this clock
 * and _OtherClock both report _CorrectTime, both are marked solved, a bonus is given, the candle
 * is lit and the puzzle controller is told. After that, Update moves this clock's hands on to 1.0
 * while the other clock jumps straight there.
 */
using UnityEngine;

public class pcRichMansion_ClockBehavior : pcVacuum_Suckable
{
    public Transform _MinuteHand;
    public Transform _HourHand;

    public PC.CAudioClipList _ClockSFX;

    public PC.CAudioClipList _SuccessSFX;

    public float _MinuteHandValue = 0.2f;
    public float _HourHandValue = 0.1f;

    /// <summary>
    /// Fraction of a turn gained per second of sucking, so one full cycle takes about 6.7 s.
    /// </summary>
    float _MinuteHandSpeed = 0.15f;
    /// <summary>
    /// Ticks play at most eight times per second of sucking.
    /// </summary>
    float _SFXInterval = 1.0f / 8.0f;
    float _SFXClock;

    float _CorrectTimeThreshold = 0.03f;

    public bool _CorrectTime = false;
    bool _Solved;

    bool _FinishUp;

    public pcRichMansion_ClockBehavior _OtherClock;

    public pcRichMansion_PuzzleCandle _Candle;

    void Start()
    {
        // One suck step at start draws the hands from their inspector values, also nudging them
        // forward by one frame.
        ApplySuck();
    }

    void Update()
    {
        FinishUp();
    }

    void FinishUp()
    {
        // Runs only after solving; the value is clamped so it stops exactly at 1.0.
        if (_MinuteHandValue < 1.0f && _FinishUp)
        {
            _MinuteHandValue += Time.deltaTime * _MinuteHandSpeed;
            _HourHandValue = _MinuteHandValue;
            if (_MinuteHandValue > 1.0f)
            {
                _MinuteHandValue = 1.0f;
                _HourHandValue = 1.0f;
            }
            SetHands();
        }
    }

    public override void ApplySuck()
    {
        if (_Solved)
        {
            return;
        }

        base.ApplySuck();
        _MinuteHandValue += Time.deltaTime * _MinuteHandSpeed;

        if (_MinuteHandValue > 1.0f)
        {
            // Wrapping keeps the value in 0 to 1, so the threshold check below sees positions on
            // both sides of the top.
            _MinuteHandValue -= 1.0f;
        }

        _HourHandValue = _MinuteHandValue;
        SetHands();

        CheckThreshold();

        _SFXClock += Time.deltaTime;
        if (_SFXClock > _SFXInterval)
        {
            _SFXClock -= _SFXInterval;
            _ClockSFX.Play();
        }
    }

    void CheckThreshold()
    {
        // Values within 0.03 of either 0 or 1 count, since both put the minute hand at the top.
        if (_MinuteHandValue <= _CorrectTimeThreshold)
        {
            _CorrectTime = true;
        }
        else if (_MinuteHandValue >= 1.0f - _CorrectTimeThreshold)
        {
            _CorrectTime = true;
        }
        else
        {
            _CorrectTime = false;
        }

        CheckIfSolved();
    }

    void CheckIfSolved()
    {
        if (_CorrectTime && _OtherClock._CorrectTime)
        {
            _Solved = true;
            _OtherClock._Solved = true;
            pcLevelBonusSystem.Instance.IncurBonus();
            _SuccessSFX.Play();
            _FinishUp = true;
            _OtherClock._MinuteHandValue = 1.0f;
            _OtherClock._HourHandValue = 1.0f;
            _OtherClock._Solved = true;
            _OtherClock.SetHands();
            _Candle.LightCandle();

            var puzzleController = FindObjectOfType<pcRichMansion_PuzzleController>();
            puzzleController.OnClockPuzzleSolved();
        }
    }

    public void SetHands()
    {
        // The minute hand turns 12 times per hour-hand turn; for a value of 0.5 the hour hand is
        // at 180 degrees and the minute hand at 2160, which is back at the top.
        var hourValue = _HourHandValue * 360.0f;
        var minuteValue = _MinuteHandValue * 12 * 360;
        var current = new Vector3(0, 0, hourValue);
        var target = new Vector3(0, 0, minuteValue);

        _MinuteHand.localEulerAngles = target;
        _HourHand.localEulerAngles = current;
    }
}
