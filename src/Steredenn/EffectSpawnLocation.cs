namespace Fenrirex.Steredenn
{
    /// <summary>
    /// Where EffectsOnDeath places its effects relative to the sprite.
    /// </summary>
    public enum EffectSpawnLocation
    {
        Inside,
        RendererBorders
    }
}
