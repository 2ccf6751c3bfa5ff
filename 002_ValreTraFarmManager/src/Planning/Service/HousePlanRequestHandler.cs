namespace ValreTra.FarmManager.Planning.Service {
}
