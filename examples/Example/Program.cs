using J2N.Text;
using System;

// Builds a line of text in pooled storage, edits it in place and prints it.
using (var builder = new PooledTextBuilder("Hello, world"))
{
    builder.Append("! The answer is ").Append(42);
    builder.Insert(0, ">> ");
    builder.Replace("world", "pooled text");
    Console.WriteLine(builder.ToString());
}
