using System.Collections.Generic;

namespace ZoneGeneration
{
    /// <summary>
    /// The planned rooms and corridors at one step of the main path, to roll the planning back to.
    /// Rooms and corridors themselves are shared (the lists are copied).
    /// </summary>
    public class ZoneGenerationSnapshot
    {
        public readonly int planned0LayerRoomsCounter;
        public readonly int plannedExtraRoomsCounter;
        public readonly int plannedSecretRoomsCounter;
        public readonly RoomConfigSet mainPathRoomConfigSet;
        public readonly RoomConfigSet secretRoomConfigSet;

        private readonly List<RoomDisposition> _rooms;
        private readonly List<CorridorDisposition> _corridors;

        public ZoneGenerationSnapshot(ZoneGenerationState state)
        {
            planned0LayerRoomsCounter = state.planned0LayerRoomsCounter;
            plannedExtraRoomsCounter = state.plannedExtraRoomsCounter;
            plannedSecretRoomsCounter = state.plannedSecretRoomsCounter;
            _rooms = new List<RoomDisposition>(state.rooms);
            _corridors = new List<CorridorDisposition>(state.corridors);
            mainPathRoomConfigSet = state.mainPathRoomConfigSet.TakeSnapshot();
            if (state.secretRoomConfigSet != null)
                secretRoomConfigSet = state.secretRoomConfigSet.TakeSnapshot();
        }

        // fresh copies: the state goes on adding to the lists it restores, the snapshot stays as taken
        public List<RoomDisposition> rooms
        {
            get { return new List<RoomDisposition>(_rooms); }
        }

        public List<CorridorDisposition> corridors
        {
            get { return new List<CorridorDisposition>(_corridors); }
        }
    }
}
