/*
 * Rewrites the templates JSON file by loading every Template through JsonRepository and saving the
 * same list back to the same path. Migrate wraps this step, so any exception gives false instead
 * of propagating, and the exception itself is discarded.
 */
using System;
using System.Collections.Generic;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Bat.Repository.Json;

namespace Syvilin.Bat.Drop.Repository.Migration {
    internal static class Migration200To220 {
        public static bool Migrate(string templatesFullPath) {
            try {
                MigrateTemplates(templatesFullPath);
                return true;
            } catch (Exception) {
                return false;
            }
        }

        private static void MigrateTemplates(string templatesFullPath) {
            var templatesRepository = new JsonRepository<Template>(templatesFullPath);
            // Collecting into a list finishes reading the file before Save writes to the same
            // path.
            var templates = new List<Template>();
            foreach (var template in templatesRepository.Load()) {
                templates.Add(template);
            }
            templatesRepository.Save(templates);
        }
    }
}
