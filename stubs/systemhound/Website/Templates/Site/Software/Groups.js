// Software groups: one GroupDefinition("Application", "Group"); a line.
