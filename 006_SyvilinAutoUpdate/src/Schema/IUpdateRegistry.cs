namespace Syvilin.AutoUpdate.Schema
{
    public interface IUpdateRegistry
    {
        string Etag { get; }

        void Remove();

        void Update(string etag);

        void SetUpdateState(UpdateState updateState);

        UpdateState GetUpdateState();
    }
}
