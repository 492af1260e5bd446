MachineDetail("Memory", "8 GB");
