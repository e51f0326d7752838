// Stands in for FXMaker's NcRotation effect script, which spins its object. The game only finds it and
// switches it on and off (Behaviour.enabled); nothing is drawn, so it turns nothing.
using UnityEngine;

public class NcRotation : MonoBehaviour { }
