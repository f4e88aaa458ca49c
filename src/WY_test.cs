/*
 * Inspector-only component exposing a flag and a Transform reference, with no behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WY_test : MonoBehaviour
{
    public bool isReturn;
    public Transform shou;




}
