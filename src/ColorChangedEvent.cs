/*
 * Declares a serializable UnityEvent with one Color argument, editable in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ColorChangedEvent : UnityEvent<Color> {}
