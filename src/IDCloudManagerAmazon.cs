/*
 * Amazon variant that inherits all merge behaviour from IDCloudManager unchanged.
 */
using UnityEngine;

public class IDCloudManagerAmazon : IDCloudManager
{
}
