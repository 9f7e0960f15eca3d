/*
 * Empty common base type for the gesture recognizers the manager keeps in recognizerObjects.
 */
using UnityEngine;

public class DrawGameplayObject : MonoBehaviour
{
}
