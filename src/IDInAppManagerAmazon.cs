/*
 * Uses the base in-app manager behavior unchanged, adding no members.
 */
using UnityEngine;

using Prime31;

public class IDInAppManagerAmazon : IDInAppManager
{

}
