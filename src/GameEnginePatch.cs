/// <summary>
/// Values patched over the inspector defaults (GameEngineSerializablePatchableInt/Bool read them
/// by path). plist stays null until a patch has been downloaded; each download raises
/// patchDownloadedDelegate. This build downloads no patch (supportsPatchDownload is off).
/// </summary>
public class GameEnginePatch : GameEngineSingleton<GameEnginePatch>
{
	public delegate void PatchDownloadedDelegate();

	public static event PatchDownloadedDelegate patchDownloadedDelegate;

	public GameEnginePropertyList plist;
}
