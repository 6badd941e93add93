namespace JaldaRel.CustomControls
{
    /// <summary>
    /// Handles the click on a control embedded in a ListViewEx cell.
    /// </summary>
    public delegate void EcClickedHandler(object sender, EcClickedEventArgs e);
}
