/// <summary>
/// Names a single row position, Header, with the value -1.
/// </summary>
internal enum RowPosition
{
    Header = -1
}
