/*
 * Pairs a window name with its bundle load parameters, built by Create.
 */
using UnityEngine;
using ObteRia;

public class WindowParams {
	public string name;
	public BundleLoadParams bundleLoadParams;

	public static WindowParams Create(string windowName, BundleLoadParams bundleLoadParams) {
        WindowParams o = new WindowParams { name = windowName, bundleLoadParams = bundleLoadParams };
		return o;
	}

}
