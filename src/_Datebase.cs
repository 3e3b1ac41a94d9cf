/*
 * Serializable record of a date and time, split into separate integer fields.
 */
using UnityEngine;
using System;

[Serializable]
public class _Datebase {
    public int _Day;
    public int _Month;
    public int _year;
    public int _Hours;
    public int _Minutes;
    public int _Seconds;
}
