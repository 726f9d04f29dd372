using System;

// A round trip: build a random key, write its descriptor, and rebuild the key from it.
RandomKey.RandomKey key = new RandomKey.RandomKey();
key.BuildKey();
string descriptor = key.GetKeyDescriptor();
Console.WriteLine("Key:        " + key.Key);
Console.WriteLine("Descriptor: " + descriptor);

RandomKey.RandomKey rebuilt = new RandomKey.RandomKey();
rebuilt.BuildKey(descriptor);
Console.WriteLine("Rebuilt:    " + rebuilt.Key);
