/*
 * An empty component class with no fields or methods.
 */
using UnityEngine;

class NonCachingLoadExample : MonoBehaviour
{
  
}
