namespace Client.Tools.ApplicationSettings.Interfaces
{
    /// <summary>
    /// Settings of one database provider; ConfigureDataBase reads them by their concrete type.
    /// </summary>
    public interface IDataBaseConfigurationOptions
    {
    }
}
