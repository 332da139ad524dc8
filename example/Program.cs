// The start: the host's part and no more. The loader loads the plug-in, then the game starts a
// world (a server, its item database and scene, the local player) and runs some frames.
using BepInEx.Bootstrap;

Chainloader.Load(typeof(EliteEquipment.Plugin).Assembly);
GameWorld.Start();
GameWorld.Frames(50);
System.Console.WriteLine($"The world ran 50 frames: {ObjectDB.instance.m_items.Count} items, "
                         + $"{ObjectDB.instance.m_recipes.Count} recipes in the database.");
