/*
 * Declares a partial Unity component that holds two private strings.
 */
using UnityEngine;

[System.Serializable]
public partial class StringComp : MonoBehaviour
{

    private string str1;
    private string str2;

}
