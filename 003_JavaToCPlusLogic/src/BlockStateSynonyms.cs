/// <summary>
/// The names ExpressionHelper uses for BlockState's state and its else-if handling.
/// </summary>
internal static class BlockStateSynonyms
{
    extension(BlockState block)
    {
        public LorriVik.BlockType Kind => block.State;

        public void Close() => block.ChangeElseIfToElse();

        public void Complete() => block.WaitForClosingBrace();
    }
}
