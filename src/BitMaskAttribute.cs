/*
 * Empty PropertyAttribute that serves only as a marker on serialized fields.
 */
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute
{
}
