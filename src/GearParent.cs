/*
 * Component holding an id and a type label that Start sets to "GearParent".
 */
using UnityEngine;

public class GearParent : MonoBehaviour
{
    public int id;

    public string gearType { get; protected set; }

    void Start()
    {
        gearType = "GearParent";
    }
}
