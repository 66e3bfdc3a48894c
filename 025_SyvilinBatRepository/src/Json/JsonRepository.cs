/*
 * Stores a list of T as one JSON array in a file, mirrored in the cache from BaseFileRepository.
 * Load deserializes the file only when no cache exists yet and otherwise returns a copy of the
 * cache. Save clears the cache, serializes, refills the cache and overwrites the file, all inside
 * SynchroOp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Syvilin.Bat.Repository.Json
{
    public class JsonRepository<T> : BaseFileRepository<T>
    {
        public JsonRepository(string fileName) : base(fileName) { }

        public override IEnumerable<T> Load()
        {
            return SynchroOp<IEnumerable<T>>(() =>
            {
                if (items != null)
                {
                    return this.items.ToList();
                }

                // A missing file yields an empty sequence and leaves the cache unset, so a later
                // Load checks the file again.
                if (!File.Exists(FileName))
                {
                    return Enumerable.Empty<T>();
                }

                IEnumerable<T> content = JsonConvert.DeserializeObject<IEnumerable<T>>(File.ReadAllText(FileName));
                ClearItems();
                InsertData(content);

                return this.items.ToList();
            });
        }

        public override void Save(IEnumerable<T> data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            SynchroOp<bool>(() =>
            {
                ClearItems();
                // StringEnumConverter writes enum values as their names rather than numbers;
                // VersionConverter writes a Version as "2.1.0", the form Load reads back.
                string text = JsonConvert.SerializeObject(data, new StringEnumConverter(), new VersionConverter());
                InsertData(data);
                File.WriteAllText(FileName, text);
                return true;
            });
        }
    }
}
