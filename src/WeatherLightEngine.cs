/*
 * Post-process hook that fills missing Transform and Light references from this object, then sets
 * the light to hard shadows. It also removes the baked-mesh layer from the light's culling mask
 * and marks its baking output as realtime.
 */
using Alvitec.Toolset.PostProcessor;
using Alvitec.Toolset;
using UnityEngine;

namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Weather Light Engine")]
	public sealed class WeatherLightEngine : PostProcessBehaviour
	{
		[SerializeField]
		public new Transform transform;

		[SerializeField]
		public new Light light;

		[SerializeField]
		SingleUnityLayer bakedMeshLayer;
		
		public override void OnPostProcess()
		{
			if (!transform)
			{
				transform = GetComponent<Transform>();
			}
			if (!light)
			{
				light = GetComponent<Light>();
			}

			light.shadows = LightShadows.Hard;
			// Clears a single bit; for a layer index of 8 this removes value 256 from the mask.
			light.cullingMask &= ~(1 << bakedMeshLayer.LayerIndex);
			
			var bakingOutput = light.bakingOutput;
			bakingOutput.lightmapBakeType = LightmapBakeType.Realtime;
			light.bakingOutput = bakingOutput;
			
		}

		public void ClearSunlight()
		{
			// Resets the baking output to default values.
			light.bakingOutput = new LightBakingOutput();
		}
	}
}
