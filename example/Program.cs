// The start: loads a scene (see Level.Load) and runs the typed commands, one a line, until quit or the
// end of the input.
Level.Load(args);
string line;
while ((line = System.Console.ReadLine()) != null)
	if (!Level.Command(line)) return;
Level.Command("quit");
