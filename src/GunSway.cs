/*
 * Declares an empty component; attaching it adds no behavior.
 */
using UnityEngine;

public class GunSway : MonoBehaviour
{

}
