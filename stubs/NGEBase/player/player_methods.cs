// Stand-in for the native playback calls of the engine's real-time player: without a renderer there is no sound to set or to measure.
internal static class player_methods
{
	internal static unsafe void* chain_get_player()
	{
		return null;
	}

	internal static unsafe void set_volume_param(void* player, float volume)
	{
	}

	internal static unsafe void set_mute_param(void* player, bool mute)
	{
	}

	internal static unsafe void send_command(CNGVCGetPeak* command)
	{
	}
}
