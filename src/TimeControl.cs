/*
 * Compares the current time with an event's start or end time at fixed intervals, and invokes the
 * callback with live true once that time has passed. The coroutine starts with the component but
 * does nothing until IsExpire has been called and found the event unexpired. The callback fires
 * again on every check after the time has passed, so the receiver has to Release the control to
 * stop it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Checks a start or end time every CHECK_TIME seconds, or the interval given, and calls back once it has passed.
/// </summary>
public class TimeControl : MonoBehaviour 
{
    private const int CHECK_TIME = 30;
    private DateTime _start;
    private DateTime _end;
    private bool _update;
    private int _check_time;
    private ACTION_TYPE _type;
    private TimeControlCallBack _func;

    public string _code = string.Empty;
    
    public string Code
    {
        get{
            return _code;
        }
    }

	void Start () 
    {
        StartCoroutine(CheckUpdate());
    }
	
    IEnumerator CheckUpdate()
    {
        while(true)
        {
            if(_update)
            {
                switch (_type)
                {
                    case ACTION_TYPE.START_TIME:
                        {
                            StartAction();
                        }
                        break;
                    case ACTION_TYPE.END_TIME:
                        {
                            EndAction();
                        }
                        break;
                }
            }

            // The wait length is read on each loop, so SetInterval takes effect after the current
            // wait ends.
            yield return new WaitForSeconds(_check_time);
        }
    }

    public void Init(string code, DateTime start, DateTime end, TimeControlCallBack func, ACTION_TYPE type,int delay_time= 0)
    {
        _check_time = CHECK_TIME;
        _code = code;
        _start = start;
        _end = end;
        _func = func;
        _type = type;

        // With a delay and a future start, the start moves later by a random whole number of
        // seconds from 0 to delay_time minus 1, so a delay of 60 gives 0 to 59. If the draw
        // throws, the full delay is added instead.
        if(delay_time == 0)
            return;

        if (start > Extern.GetCurTime())
        {
            try
            {
                int random_time = UnityEngine.Random.Range(0, delay_time);
                _start = _start.AddSeconds(random_time);
            }
            catch
            {
                _start = _start.AddSeconds(delay_time);
            }
        }
    }

    public void SetInterval(int sec)
    {
        _check_time = sec;
    }

    public void Release()
    {
        StopCoroutine(CheckUpdate());

        Destroy (this.gameObject);
    }

    public bool IsExpire()
    {
        // If the end time has passed and a callback is set, this reports live false and returns
        // true without enabling checks. Otherwise it enables checks and returns false.
        if (_end < Extern.GetCurTime())
        {
            if (_func != null)
            {
                _func(this, false);
                return true;
            }
        }

        _update = true;

        return false;
    }

    private void StartAction()
    {
        if (_start <= Extern.GetCurTime())
        {
            if(_func != null)
            {
                _func(this, true);
            }
        }
    }

    private void EndAction()
    {
        if (_end <= Extern.GetCurTime())
        {
            if (_func != null)
            {
                _func(this, true);
            }
        }
    }

    public override string ToString()
    {
        return string.Format("Code: {0}  Start: {1}    End: {2}", _code, _start, _end);
    }
}
