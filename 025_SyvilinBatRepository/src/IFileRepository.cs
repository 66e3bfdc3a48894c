/*
 * Contract for repositories that save and load a whole list of T.
 */
using System.Collections.Generic;

namespace Syvilin.Bat.Repository
{
    public interface IFileRepository<T>
    {
        void Save(IEnumerable<T> data);

        IEnumerable<T> Load();
    }
}
