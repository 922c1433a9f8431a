/*
 * Declares an empty component class that derives from Singleton and adds no members of its own.
 */
using UnityEngine;

public class KongregateAPIController : Singleton<KongregateAPIController> {
}
