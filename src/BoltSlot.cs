/*
 * Pairs a transform with the bolt projectile held there.
 */
using UnityEngine;
using radium;


public class BoltSlot
{
    public Transform slotTransform;
    public BoltProjectile bolt;
}
