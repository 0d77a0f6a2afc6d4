/*
 * Holds a fixed version string readable anywhere without an instance.
 */
using UnityEngine;

public static class CurrentBundleVersion {
	public static readonly string version = "1.0.0";
}
