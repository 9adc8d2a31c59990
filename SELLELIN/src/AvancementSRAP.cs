namespace SELLELIN
{
    /// <summary>
    /// Avancement d'un élément de la file d'attente vers SRAP
    /// </summary>
    public enum AvancementSRAP
    {
        /// <summary>
        /// Values follow declaration order from 0, so inserting a member renumbers every member
        /// after it.
        /// </summary>
        TransferFTPEnAttente = 0,
        TransfertFTPEnCours,
        TransfertFTPTerminé,
        TransfertFTPAnnulé,
        TransfertFTPErreur,
        TranscriptionEnCours,
        TranscriptionRecue
    }
}
