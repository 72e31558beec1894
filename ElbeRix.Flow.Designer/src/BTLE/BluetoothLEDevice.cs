/*
 * Holds a Bluetooth LE device's name and UUID, both fixed at construction.
 */
using System;

namespace ElbeRix.Flow.Designer.BTLE
{
	public class BluetoothLEDevice
	{
		public BluetoothLEDevice(string name, Guid uuid)
		{
			Name = name;
			Uuid = uuid;
		}
		public string Name { get; }
		public Guid Uuid { get; }
	}
}
