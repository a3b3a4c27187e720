/*
 * Keeps a background object locked to the camera's x position, with its start height, depth and
 * rotation held fixed. It cross-fades between two background textures and two parallax layers
 * through a shader fade value. The position field records which slot is showing, and the sprite
 * and texture setters write into the hidden slot. Reaching a fade endpoint flips position and
 * turns off the parallax renderer that is now fully hidden. Parallax textures scroll horizontally
 * by the camera's velocity every fixed step.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
	[AddComponentMenu("FarLoneSails/Weather/Weather Background Engine")]
	public sealed class WeatherBackgroundEngine : MonoBehaviour
	{
		[SerializeField]
		BackgroundFadePosition position;
		[Header("Settings")]
		[SerializeField]
		float parallaxMultiplier = 1f;
		[SerializeField]
		string parFade = "_Fade";
		[SerializeField]
		string parColor = "_Color";
		[SerializeField]
		string parMainTex = "_MainTex";
		[SerializeField]
		string parTexture2 = "_Texture2";

		[Header("References")]
		[SerializeField]
		Transform cam;
		[SerializeField]
		SpriteRenderer spriteBackground;
		[SerializeField]
		Renderer rendererParallax1;
		[SerializeField]
		Renderer rendererParallax2;

		Vector2 offsetParallax = new Vector2(0f, 0f);

		Material matBackground;
		Material matParallax1;
		Material matParallax2;

		Quaternion startRot;
		Vector3 startPos;
		Vector3 currentPos;
		Sprite sprite2Background;
		Texture textureParallax1;
		Texture textureParallax2;

		/// <summary>
		/// Cached Transform; this field hides the inherited transform property.
		/// </summary>
		Transform transform;

		void Awake()
		{
			transform = GetComponent<Transform>();
			startPos = transform.position;
			startRot = transform.rotation;
			// Renderer.material creates a per-renderer material instance, so fade and color
			// changes do not alter the shared asset.
			matBackground = spriteBackground.material;
			matParallax1 = rendererParallax1.material;
			matParallax2 = rendererParallax2.material;
		}

		Material GetMatBackground()
		{
			// Lazily fills the cache when Awake has not run, as in edit mode, where sharedMaterial
			// is used so no instance is created.
			if(matBackground == null)
			{
				matBackground = Application.isPlaying ? spriteBackground.material : spriteBackground.sharedMaterial;
			}

			return matBackground;
		}

		Material GetMatParallax1()
		{
			if(matParallax1 == null)
			{
				matParallax1 = Application.isPlaying ? rendererParallax1.material : rendererParallax1.sharedMaterial;
			}

			return matParallax1;
		}

		Material GetMatParallax2()
		{
			if(matParallax2 == null)
			{
				matParallax2 = Application.isPlaying ? rendererParallax2.material : rendererParallax2.sharedMaterial;
			}

			return matParallax2;
		}

		void FixedUpdate()
		{
			// Rotation is reset and only x follows the camera, so the background travels with the
			// view without tilting or changing height.
			transform.rotation = startRot;
			currentPos = cam.position;
			currentPos.y = startPos.y;
			currentPos.z = startPos.z;
			transform.position = currentPos;

			if(rendererParallax1.enabled || rendererParallax2.enabled)
			{
				// The offset accumulates across fixed steps and is shared by both parallax layers.
				// For example, a camera x velocity of 20 with multiplier 1 adds 0.0002 per step.
				offsetParallax.x += GetCameraVelocity(); 

				// Only layers that are enabled and have a texture from SetParallaxTexture get
				// their offset written.
				if(rendererParallax1.enabled && textureParallax1 != null)
				{
					GetMatParallax1().SetTextureOffset(parMainTex, offsetParallax);
				}
				if(rendererParallax2.enabled && textureParallax2 != null)
				{
					GetMatParallax2().SetTextureOffset(parMainTex, offsetParallax);
				}
			}
		}

		float GetCameraVelocity()
		{
			// The 0.00001 factor scales camera velocity down to texture-offset units.
			return API.CameraEngine.GetVelocity().x * (parallaxMultiplier*0.00001f);
		}

		public float GetFade()
		{
			return GetMatBackground().GetFloat(parFade);
		}

		public void SetFade(float fade)
		{
			// While Texture2 is showing, the value is inverted, so SetFade(0.3) writes 0.7 to the
			// background material.
			if(position == BackgroundFadePosition.Texture2)
			{
				fade = 1f - fade;
			}

			GetMatBackground().SetFloat(parFade, fade);

			if(textureParallax1 != null)
			{
				// Parallax1 receives the complement, so the two parallax layers always sum to full
				// visibility.
				GetMatParallax1().SetFloat(parFade, 1f-fade);
			}

			if(textureParallax2 != null)
			{
				GetMatParallax2().SetFloat(parFade, fade);
			}

			// The endpoint checks use exact equality, so a fade of 0.999 never flips position or
			// disables a renderer.
			if(fade == 0f)
			{
				if(position == BackgroundFadePosition.Texture2)
				{
					rendererParallax2.enabled = false;
				}
				position = BackgroundFadePosition.Texture1;
			}

			if(fade == 1f)
			{
				if(position == BackgroundFadePosition.Texture1)
				{
					rendererParallax1.enabled = false;
				}
				position = BackgroundFadePosition.Texture2;
			}
		}

		public void SetColor(Color color)
		{
			GetMatBackground().SetColor(parColor, color);
			GetMatParallax1().SetColor(parColor, color);
			GetMatParallax2().SetColor(parColor, color);
		}

		public Color GetColor()
		{
			return GetMatBackground().GetColor(parColor);
		}

		public Sprite GetBackgroundSprite()
		{
			// Returns the sprite of whichever slot position currently marks.
			if(position == BackgroundFadePosition.Texture1)
			{
				return spriteBackground.sprite;
			}
			else
			{
				return sprite2Background;
			}
		}

		public void SetBackgroundSprite(Sprite sprite)
		{
			// While Texture1 is showing, the new sprite goes into the shader's second texture and
			// is remembered; otherwise it replaces the renderer's own sprite.
			if(position == BackgroundFadePosition.Texture1)
			{
				GetMatBackground().SetTexture(parTexture2, sprite.texture);
				sprite2Background = sprite;
			}else
				spriteBackground.sprite = sprite;
		}

		public void SetParallaxTexture(Texture texture)
		{
			// The new texture is put on the hidden parallax layer. Its renderer is switched on for
			// a non-null texture but never switched off here; SetFade does that at an endpoint.
			if(position == BackgroundFadePosition.Texture1)
			{
				GetMatParallax2().SetTexture(parMainTex, texture);
				textureParallax2 = texture;

				if(texture != null)
				{
					rendererParallax2.enabled = true;
				}
			}else
			{
				GetMatParallax1().SetTexture(parMainTex, texture);
				textureParallax1 = texture;

				if(texture != null)
				{
					rendererParallax1.enabled = true;
				}
			}
		}
	}
}
