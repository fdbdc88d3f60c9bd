/*
 * Holds an Inspector-editable list of objects and a spacing value, with no methods.
 */
using game;
using System.Collections.Generic;
using UnityEngine;

public class UniverseChildPlacer : MonoBehaviour
{
    private CUniversalObject parent;

    public List< CUniversalObject> childs = new List<CUniversalObject>();
    public float childDistance = 0.01f;
}
