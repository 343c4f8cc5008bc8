/*
 * Declares no members; it only gives an object a component of this type.
 */
using UnityEngine;

public class ImgItem : MonoBehaviour
{
}
