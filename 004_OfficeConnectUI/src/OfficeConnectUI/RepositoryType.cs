namespace OfficeConnectUI
{
    /// <summary>The file services a user can sign in to from the add-in.</summary>
    public enum RepositoryType { Box, GoogleDocs }
}
