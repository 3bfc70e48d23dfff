/*
 * Given a start room and a target room, finds the first door to walk through, using breadth-first
 * search over rooms joined by usable doors. Search returns the target's node, and its parent chain
 * is the path. CreatePathCacheFromNode then stores a door for each room on that path, so a later
 * request with the same target from a room already in the cache is answered without a new search.
 * Only one target is cached at a time, and a failed search leaves the previous cache untouched.
 */
using System;
using System.Collections.Generic;


namespace RoomsPathFinding
{
    public class RoomsPathfinder : IRoomsPathfinder
    {
        /// <summary>
        /// Node in the search tree: the room reached, the door used to enter it and the node it
        /// came from. The start node has no door and no parent.
        /// </summary>
        private class Node
        {
            public Node parent;
            public Door inDoor;
            public Room room;

            public Node(Node parentNode, Door inDoor, Room room)
            {
                this.parent = parentNode;
                this.inDoor = inDoor;
                this.room = room;
            }
        }

        /// <summary>
        /// Maps each room to the door to take toward _roomTargetCache, using the door's OwnerRoom
        /// as the key.
        /// </summary>
        private Dictionary<Room, Door> _pathCache = new Dictionary<Room, Door>();
        private Room _roomTargetCache;
        /// <summary>
        /// Shared between searches and cleared at the start of each one.
        /// </summary>
        private HashSet<int> _visitedRooms = new HashSet<int>();


        public Door GetClosestDoorToTargetRoom(Room searchStartRoom, Room targetRoom)
        {
            if (searchStartRoom == null || targetRoom == null)
            {
                return null;
            }
            // A cache hit needs the same target and a start room that is a key in the cache;
            // otherwise a new search replaces the cache.
            if (targetRoom == _roomTargetCache && _pathCache.TryGetValue(searchStartRoom, out Door resultDoor))
            {
                return resultDoor;
            }

            Node startNode = new Node(null, null, searchStartRoom);
            Node resultNode = Search(startNode, targetRoom);
            if (resultNode == null)
            {
                return null;
            }

            CreatePathCacheFromNode(resultNode);
            _roomTargetCache = targetRoom;
            // When the start equals the target, Search returns the start node, which has no door,
            // so the cache ends up empty and null is returned.
            return _pathCache.TryGetValue(searchStartRoom, out resultDoor) ? resultDoor : null;
        }

        /// <summary>
        /// Debug helper that bypasses the cache. For rooms named "Room 1" and "Hall Room 4", it
        /// prints "Room 1 =&gt; Room 4", using the last word of each name.
        /// </summary>
        public string Debug_GetPathAsString(Room searchStartRoom, Room targetRoom)
        {
            Node startNode = new Node(null, null, searchStartRoom);
            Node resultNode = Search(startNode, targetRoom);
            if (resultNode == null)
            {
                return null;
            }

            List<Room> rooms = new List<Room>();
            Node buf;
            for (buf = resultNode; buf != null; buf = buf.parent)
            {
                rooms.Add(buf.room);
            }

            string result = "";
            for (int i = rooms.Count - 1; i >= 0; i--)
            {
                string[] nameWords = rooms[i].Name.Split(' ');
                string separator = i > 0 ? " => " : "";
                result += "Room " + nameWords[nameWords.Length - 1] + separator;
            }

            return result;
        }

        /// <summary>
        /// Rooms are marked visited when dequeued rather than when enqueued, so a room can be
        /// queued more than once. The first time the target is dequeued still gives a path with the
        /// fewest doors. Returns null when the target cannot be reached.
        /// </summary>
        private Node Search(Node startNode, Room targetRoom)
        {
            Queue<Node> frontier = new Queue<Node>();
            _visitedRooms.Clear();

            frontier.Enqueue(startNode);

            while (frontier.Count > 0)
            {
                Node node = frontier.Dequeue();
                if (node.room == targetRoom)
                {
                    return node;
                }

                _visitedRooms.Add(node.room.GetInstanceID());

                List<Door> neighborsRooms = GetValidDoorsFromRoom(node.room);
                foreach (var door in neighborsRooms)
                {
                    if (!_visitedRooms.Contains(door.ConnectedRoom.GetInstanceID()))
                    {
                        frontier.Enqueue(new Node(node, door, door.ConnectedRoom));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Return doors of the room that are open, closed or magically closed
        /// </summary>
        private List<Door> GetValidDoorsFromRoom(Room room)
        {
            List<Door> connectedRooms = new List<Door>();
            foreach (Door door in room.Doors)
            {
                // Doors in any other state are treated as impassable.
                if (door.state == DoorState.Open || door.state == DoorState.Closed || door.state == DoorState.MagicallyClosed)
                {
                    connectedRooms.Add(door);
                }
            }

            return connectedRooms;
        }

        /// <summary>
        /// Throw through nodes to create the shortest path
        /// </summary>
        private void CreatePathCacheFromNode(Node lastNode)
        {
            Node pathCacheNode = lastNode;
            _pathCache.Clear();
            // Walks back from the target toward the start; the loop ends at the start node, which
            // has no inDoor.
            while (pathCacheNode?.inDoor != null && pathCacheNode?.room != null)
            {
                _pathCache.Add(pathCacheNode.inDoor.OwnerRoom, pathCacheNode.inDoor);
                pathCacheNode = pathCacheNode.parent;
            }
        }

    }
}
