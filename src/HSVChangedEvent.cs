/*
 * Declares a UnityEvent that passes three float arguments to its listeners.
 */
using UnityEngine.Events;

public class HSVChangedEvent : UnityEvent <float, float, float> {}
