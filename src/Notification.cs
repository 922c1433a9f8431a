/*
 * Empty base class that the shown notification types all derive from.
 */
using UnityEngine;

public class Notification
{

}
