/// <summary>
/// Options of SfxManager.CreateSfx, combined as bits: AddComp adds the life component to the
/// effect (it ends on its own unless its row loops); AutoInvertScaleX mirrors the effect when its
/// character faces right.
/// </summary>
public static class SfxOption
{
	public const int AddComp = 1;
	public const int AutoInvertScaleX = 2;
}
