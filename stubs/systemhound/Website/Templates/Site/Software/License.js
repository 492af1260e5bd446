// Licence counts: one License("GUID", "Name", "count"); a line.
