/*
 * Holds one creature's codex entry: its type, an entity instance, the item types it drops and a
 * hidden flag.
 */
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items;
using System.Collections.Generic;

namespace SignsOfLife.UI.Gumps
{
    class CodexCreatureData
    {
        public LivingEntityType _livingEntityType;
        public LivingEntity _livingEntity;
        public List<InventoryItemType> _drops;
        public bool _hidden;

        public CodexCreatureData(LivingEntityType livingEntityType, LivingEntity livingEntity, List<InventoryItemType> drops, bool hidden)
        {
            _livingEntityType = livingEntityType;
            _livingEntity = livingEntity;
            // Keeps the caller's list itself, not a copy, so later changes to it show here.
            _drops = drops;
            _hidden = hidden;
        }
    }
}
