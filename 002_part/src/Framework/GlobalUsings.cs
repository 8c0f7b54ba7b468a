global using Moli;
