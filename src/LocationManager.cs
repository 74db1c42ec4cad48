/*
 * Both permission handlers have empty bodies, so invoking them does nothing.
 */
using UnityEngine;


public class LocationManager : MonoBehaviour
{
	public void OnLocationPermissionGranted()
	{

	}

	public void OnLocationPermissionDenied()
	{

	}
}
