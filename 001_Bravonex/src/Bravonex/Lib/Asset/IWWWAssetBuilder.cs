/*
 * Declares how a T asset is built from a WWW response, measured and destroyed.
 */
using UnityEngine;
using Bravonex.Helper;
using System;

namespace Bravonex.Lib.Asset
{

	public interface IWWWAssetBuilder<T> where T : class
	{
		long LoadSize (T asset);

		void Create (WWW data, Action<T> callback);
		void Destroy (T asset);
	}
}
