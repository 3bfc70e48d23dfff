// Stand-in for the Asus Aura SDK Unity wrapper's AsusAuraService (namespace AsusAuraWrapper): the devices attached to
// the machine are not rebuilt; this service holds two of them - a per-key keyboard and one other device - whose lights
// keep the colours the game sets (0xRRGGBB per light), and the GIF layers loaded onto a device (from files that exist).
using System.Collections.Generic;

namespace AsusAuraWrapper
{
	public class AsusAuraDevice
	{
		public readonly uint Type;
		public readonly int Width;
		public readonly int Height;
		public readonly bool PerKey;
		public readonly uint[] Lights;
		public readonly List<string> AnimationLayers = new List<string>();
		public int AnimationFrame;

		public AsusAuraDevice(uint type, int width, int height, bool perKey)
		{
			Type = type;
			Width = width;
			Height = height;
			PerKey = perKey;
			Lights = new uint[width * height];
		}
	}

	public class AsusAuraService
	{
		// A per-key keyboard (24 x 6 keys) and a 1 x 8 light strip.
		public readonly List<AsusAuraDevice> Devices = new List<AsusAuraDevice>
		{
			new AsusAuraDevice(524288u, 24, 6, true),
			new AsusAuraDevice(65536u, 8, 1, false)
		};

		public bool InSDKMode { get; private set; }

		public void EnterSDKMode() => InSDKMode = true;

		public void ExitSDKMode() => InSDKMode = false;

		private AsusAuraDevice Find(uint type) => Devices.Find(d => d.Type == type);

		private static uint Pack(uint r, uint g, uint b) => ((r & 255) << 16) | ((g & 255) << 8) | (b & 255);

		public bool IsPerkeyDevice(uint type) => Find(type)?.PerKey ?? false;

		public int GetDevWidth(uint type) => Find(type)?.Width ?? 0;

		public int GetDevHeight(uint type) => Find(type)?.Height ?? 0;

		public uint GetDevKeyLightCount(uint type) => (uint)(Find(type)?.Lights.Length ?? 0);

		public void SetAllLightsToColor(uint r, uint g, uint b, uint a)
		{
			if (!InSDKMode) return;
			foreach (var d in Devices)
				for (int i = 0; i < d.Lights.Length; i++) d.Lights[i] = Pack(r, g, b);
		}

		public void UpdateDevKeyLightRGB(uint type, uint x, uint y, uint r, uint g, uint b, uint a)
		{
			var d = Find(type);
			if (!InSDKMode || d == null || x >= d.Width || y >= d.Height) return;
			d.Lights[y * d.Width + x] = Pack(r, g, b);
		}

		public void ClearDevAnimationLayers(uint type)
		{
			var d = Find(type);
			if (d == null) return;
			d.AnimationLayers.Clear();
			d.AnimationFrame = 0;
		}

		// The SDK opens the file: a path with no file makes no layer.
		public void CreateDevAnimationFullFrameLayerWithGIF(uint type, string gifPath, bool loop)
		{
			if (!System.IO.File.Exists(gifPath)) return;
			Find(type)?.AnimationLayers.Add(gifPath);
		}

		// Shows the next frame of the loaded layers (the GIF's pixels are not decoded here).
		public void UpdateDevAnimation(uint type)
		{
			var d = Find(type);
			if (d != null && d.AnimationLayers.Count > 0) d.AnimationFrame++;
		}
	}
}
